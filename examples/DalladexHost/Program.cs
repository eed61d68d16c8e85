// Plays the Dalladex engine, and only that: loads the bridge's module, starts a tool through the bridge with a
// configuration XML file, pushes the records of a JSON file (an array of objects of strings) through it, and
// prints each output record and each engine message.
// Usage: DalladexHost <StartTransaction|GetTransactionStatus|GetTransactionResult|ParseFields> <configuration.xml> <records.json>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using SRC.Dalladex;
using Torlatix.Dalladex.Vantage.Connector.Bridge;
using Torlatix.Dalladex.Vantage.Connector.Tools;

var tools = new Dictionary<string, Func<ToolBridge, string, bool>>
{
	["StartTransaction"] = (bridge, xml) => bridge.Init<StartTransactionTool>(xml),
	["GetTransactionStatus"] = (bridge, xml) => bridge.Init<GetTransactionStatusTool>(xml),
	["GetTransactionResult"] = (bridge, xml) => bridge.Init<GetTransactionResultTool>(xml),
	["ParseFields"] = (bridge, xml) => bridge.Init<ParseFieldsTool>(xml),
};
if (args.Length != 3 || !tools.ContainsKey(args[0]))
{
	Console.Error.WriteLine("Usage: DalladexHost <StartTransaction|GetTransactionStatus|GetTransactionResult|ParseFields> <configuration.xml> <records.json>");
	return 2;
}

var engine = new ConsoleEngine();
ToolBridge.LoadModule();
var tool = new ToolBridge(engine);
if (tools[args[0]](tool, File.ReadAllText(args[1])))
{
	foreach (var record in JsonSerializer.Deserialize<List<Dictionary<string, string>>>(File.ReadAllText(args[2])))
	{
		tool.PushRecord(record.ToDictionary(p => p.Key, p => (object)p.Value));
	}
}

tool.Close();
return engine.Errors == 0 ? 0 : 1;

internal sealed class ConsoleEngine : IEngine
{
	public int Errors { get; private set; }

	public void OutputMessage(int level, string message)
	{
		if (level == 3)
		{
			Errors++;
		}

		Console.WriteLine($"{(level == 3 ? "Error" : "Message")}: {message}");
	}

	public void PushRecord(IReadOnlyDictionary<string, object> record) =>
		Console.WriteLine("Record: " + string.Join("; ", record.Select(p => $"{p.Key}={p.Value}")));
}
