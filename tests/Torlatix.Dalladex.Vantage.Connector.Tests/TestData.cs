using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Torlatix.Dalladex.Vantage.Connector.Tools;
using VantageServer.Testing;
using Xunit;

namespace Torlatix.Dalladex.Vantage.Connector.Tests
{
	internal static class TestData
	{
		public static readonly string LogPath = Path.Combine(Path.GetTempPath(), $"vantage-connector-tests-{Guid.NewGuid():N}.log");

		/// <summary>
		/// VantageLogger reads its variable once per process, so it is set before any test runs.
		/// </summary>
		[ModuleInitializer]
		internal static void SetLogPath() => Environment.SetEnvironmentVariable("VANTAGE_CONNECTOR_LOG_FILEPATH", LogPath);

		public static string Config(string baseUrl, string extra = "<SkillName>Invoice</SkillName>", string user = "robot", string password = "robot-pass") =>
			$"<Configuration><ServerUrl>{baseUrl}</ServerUrl><UserName>{user}</UserName><UserPassword>{password}</UserPassword>{extra}</Configuration>";

		/// <summary>
		/// Writes a value in the form SecureStringDecoder reads: base64 of the UTF-8 text, each of its
		/// characters as low and high hex digit followed by their XOR digit, after "altrx".
		/// </summary>
		public static string Altrx(string plain) =>
			"altrx" + string.Concat(Convert.ToBase64String(Encoding.UTF8.GetBytes(plain)).Select(c => $"{c & 15:x}{c >> 4:x}{(c & 15) ^ (c >> 4):x}"));

		public static T Tool<T>(string xml)
			where T : class, ITool, new()
		{
			var tool = VantageToolFactory.FromConfigurationXml<T>(xml, out var err);
			Assert.True(tool != null, err);
			return tool;
		}

		public static List<IReadOnlyDictionary<string, object>> Run(this ITool tool, params (string Key, object Value)[] input) =>
			tool.ProcessRecord(input.ToDictionary(x => x.Key, x => x.Value)).ToList();
	}
}
