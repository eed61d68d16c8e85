// Example of library 003: reads a JSON export, prints each document's fields and, given a
// DocumentDefinition file, migrates each document's ExtractedData to it with DataMigrator.
// Usage: JsonExport <export.json> [<target-definition.json> [<migrated-output.json>]]
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;

if (args.Length < 1 || args.Length > 3)
{
	Console.Error.WriteLine("Usage: JsonExport <export.json> [<target-definition.json> [<migrated-output.json>]]");
	return 2;
}

// No try block surrounds these steps, so a read or parse failure ends the program with an
// unhandled exception.
var export = JsonConvert.DeserializeObject<ExtractedDataExportResult>(File.ReadAllText(args[0]));
DocumentDefinition target = null;
if (args.Length > 1)
{
	target = JsonConvert.DeserializeObject<DocumentDefinition>(File.ReadAllText(args[1]));
	// SetReadOnly is called once, before this one target is shared by every document's
	// DataMigrator.
	target.SetReadOnly();
}

var migrated = new System.Collections.Generic.List<ExtractedData>();
Console.WriteLine($"Transaction {export.Transaction.Id} (skill {export.Transaction.SkillName}), export version {export.Version}");
// A missing Documents array is treated as no documents.
foreach (var document in export.Transaction.Documents ?? Array.Empty<ExtractedDataDocument>())
{
	Console.WriteLine();
	Console.WriteLine($"Document {document.Id}");
	// Documents without extracted data or a root object are listed but neither printed nor
	// migrated, so they add nothing to the output file.
	if (document.ExtractedData?.Root == null)
	{
		Console.WriteLine("  (no extracted data)");
		continue;
	}
	PrintFields(document.ExtractedData.Root, "  ");
	foreach (var error in document.RuleErrors ?? Array.Empty<ExportedRuleError>())
		Console.WriteLine($"  rule error {error.RuleName}: {error.Message}");

	if (target == null)
		continue;
	// Each document gets a new migrator; its result is kept for the optional output file, and
	// whatever it reports in DiscardedFields is listed.
	var migrator = new DataMigrator(target, document.ExtractedData);
	var result = migrator.Migrate();
	migrated.Add(result);
	Console.WriteLine($"  migrated to {target.Root.Name}:");
	PrintFields(result.Root, "    ");
	foreach (var field in migrator.DiscardedFields ?? new System.Collections.Generic.List<ExtractedField>())
		Console.WriteLine($"    discarded {field.ConceptField.Concept.Name}.{field.ConceptField.Name} = {Value(field)}");
}

if (args.Length > 2)
{
	// Three arguments imply a target, so the list holds one ExtractedData per document that had a
	// root, in export order.
	File.WriteAllText(args[2], JsonConvert.SerializeObject(migrated, Formatting.Indented));
	Console.WriteLine();
	Console.WriteLine($"Migrated data of {migrated.Count} document(s) written to {args[2]}");
}
return 0;

static void PrintFields(ExtractedObject obj, string indent, string prefix = "")
{
	foreach (var list in obj.Fields)
	{
		for (var i = 0; i < list.Count; i++)
		{
			// Repeatable fields get their index and nested objects extend the prefix with a dot,
			// so the second entry of a repeatable LineItems object with an Amount field prints as
			// LineItems[1].Amount.
			var name = prefix + list.ConceptField.Name + (list.ConceptField.IsRepeatable ? $"[{i}]" : "");
			if (list[i].ObjectValue != null)
				PrintFields(list[i].ObjectValue, indent, name + ".");
			else
				Console.WriteLine($"{indent}{name} = {Value(list[i])}");
		}
	}
}

// Boolean fields print their value as text (empty when null), object fields their id, and all
// others the string value.
static string Value(ExtractedField field) => field.HasBooleanValue
	? field.BooleanValue?.ToString()
	: field.HasObjectValue ? $"object {field.ObjectValue?.Id}" : field.StringValue;
