// Example of library 004: signs in to a Vantage server, processes one file with PublicApiWrapper.DoProcess
// and prints the record fields and line items that ExtractionDataConverter finds for the skill's fields.
// Usage: VantageShared [<server-url> [<user> <password> [<skill-id> [<file>]]]]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using Torlatix.Integration.Vantage.Shared.PublicApi.Models;

string Arg(int index, string fallback) => args.Length > index ? args[index] : fallback;
var url = Arg(0, "http://127.0.0.1:5080");
var skillId = Arg(3, "invoice");
// With fewer than five arguments the sample path is taken relative to the working directory.
var file = Arg(4, Path.Combine("stubs", "VantageServer", "samples", "invoice.txt"));

using var wrapper = new PublicApiWrapper(url, Arg(1, "robot"), Arg(2, "robot-pass"), null, false);
SkillDto skill;
ExtractedDataExportResult result;
try
{
	skill = await wrapper.SkillGetAsync(skillId);
	result = await wrapper.DoProcess(skillId, file, 60, 0.5);
}
catch (Exception ex) when (ex is ApiWrapperException || ex is ApiException)
{
	// Only wrapper and API errors are caught; each line break, together with the whitespace around
	// it, becomes one space, so the message prints on one line.
	Console.Error.WriteLine(Regex.Replace(ex.Message, @"\s*\n\s*", " "));
	return 1;
}
// When result is null the transaction id prints empty, and the loop below sees no documents.
Console.WriteLine($"Server {url}, skill {skill.Id} ({skill.Name}), file {file}: transaction {result?.Transaction.Id}");

var fields = new List<FieldDefinition>();
var repeatableFields = new List<FieldDefinition>();
// The two lists are filled once from the skill's fields and then used for every document.
ExtractionDataConverter.GetPossibleFields(skill.Fields.ToArray(), fields, repeatableFields);
foreach (var document in result?.Transaction.Documents ?? Array.Empty<ExtractedDataDocument>())
{
	// New dictionaries for each document keep one document's values from carrying over to the
	// next; ExtractFieldValues fills them from that document's extracted data.
	var records = new Dictionary<string, RecordField>();
	var lineItems = new Dictionary<string, List<Dictionary<string, RecordField>>>();
	ExtractionDataConverter.ExtractFieldValues(fields, repeatableFields, document.ExtractedData, records, lineItems);
	Console.WriteLine($"Document {document.Id}");
	Console.WriteLine("  Record fields:");
	foreach (var record in records.Values)
		Console.WriteLine($"    {record.FullName} = {record.Value.Value}");
	foreach (var table in lineItems)
	{
		Console.WriteLine($"  Line items {table.Key}:");
		for (var i = 0; i < table.Value.Count; i++)
			Console.WriteLine($"    [{i}] " + string.Join(", ", table.Value[i].Values.Select(r => $"{r.FullName} = {r.Value.Value}")));
	}
}
return 0;
