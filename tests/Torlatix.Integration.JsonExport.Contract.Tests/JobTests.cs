/*
 * Exercises the three jobs of the JSON export contract: reading a stored export and writing it
 * back unchanged, building and editing data on a definition, and migrating data to another
 * definition. Definitions come from the Defs builders and are frozen with SetReadOnly before any
 * ExtractedData is made on them, because the data constructor refuses a writable definition.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;
using Xunit;
using static Torlatix.Integration.JsonExport.Contract.Tests.Defs;

namespace Torlatix.Integration.JsonExport.Contract.Tests
{
	/// <summary>The three jobs of the JSON export contract.</summary>
	public class JobTests
	{
		[Fact]
		public void FullExport_ReadsLegacyNames_AndRoundTrips()
		{
			var export = JsonConvert.DeserializeObject<ExtractedDataExportResult>(File.ReadAllText("Data/export.json"));
			var document = Assert.Single(export.Transaction.Documents);
			Assert.Equal("TotalCheck", Assert.Single(document.RuleErrors).RuleName);
			var data = document.ExtractedData;
			var root = data.Root;

			Assert.Equal("INV-1001", root.Fields.Single["InvoiceNumber"].StringValue);
			// The annotation covers characters 15 to 23 of the document text.
			Assert.Equal(new TextRange { Begin = 15, End = 23 }, root.Fields.Single["InvoiceNumber"].Annotations[0].TextRange);
			var total = root.Fields.Single["Total"];
			Assert.True(total.IsVerified);
			Assert.Equal(110, total.Annotations[0].ImageRegion.Value.Rects[0].Right);
			Assert.True(root.Fields.Single["Paid"].BooleanValue);
			Assert.True(root.Fields.Single["Paid"].ConceptField.Hidden);
			Assert.Equal("EUR", root.Fields.Single["Currency"].EnumValue.Value.Name);
			// Fields[name] gives the whole list of a repeatable field, while Fields.Single[name]
			// gives the one value of a single field.
			Assert.Equal(new[] { "first", "second" }, root.Fields["Note"].Select(f => f.StringValue));
			Assert.Equal(new[] { "Pens", "Paper" }, root.Fields["LineItems"].Select(f => f.ObjectValue.Fields.Single["Description"].StringValue));
			Assert.Equal("Acme", root.Fields.Single["Vendor"].ObjectValue.Fields.Single["Name"].StringValue);
			// The root, the vendor and the two line items make four.
			Assert.Equal(4, data.ExtractedObjects.Count);

			var json = JsonConvert.SerializeObject(data);
			// Writing must not bring back the DataStructure name that the sample file used.
			Assert.DoesNotContain("DataStructure", json);
			var again = JsonConvert.DeserializeObject<ExtractedData>(json);
			// Equality is by value, and the hash must agree with it, or the second assert fails.
			Assert.Equal(data, again);
			Assert.Equal(data.GetHashCode(), again.GetHashCode());

			var definition = JsonConvert.DeserializeObject<DocumentDefinition>(JsonConvert.SerializeObject(data.DocumentDefinition));
			Assert.Equal(data.DocumentDefinition, definition);
		}

		[Fact]
		public void Data_IsBuiltAndEditedAgainstReadOnlyDefinition()
		{
			var currency = Field("c", "Currency", FieldType.Enum);
			currency.EnumValues = new[] { new EnumValue(new OID("eur"), "EUR"), new EnumValue(new OID("usd"), "USD") };
			var definition = Definition(
				Concept("r", "Invoice", Field("n", "Number", FieldType.String), Field("t", "Total", FieldType.Decimal), currency,
					Field("l", "Lines", FieldType.Concept, FieldCardinalityType.Repeatable, "li")),
				Concept("li", "Line", Field("d", "Description", FieldType.String)));
			definition.SetReadOnly();

			// The definition is frozen first, since ExtractedData does not accept a writable one.
			var data = new ExtractedData(definition) { Root = new ExtractedObject(definition.Root) };
			Value(data.Root, "Number", "A-1");
			var line = new ExtractedObject(definition.Concepts["Line"]);
			Value(line, "Description", "Pens");
			Value(data.Root, "Lines", line);
			Assert.True(line.IsAttached);
			// A Total list with no value and a loose Line object in ExtractedObjects make the data
			// invalid.
			data.Root.Fields.GetOrCreate("Total").Add(new ExtractedField(definition.Root.Fields["Total"]));
			data.ExtractedObjects.Add(new ExtractedObject(definition.Concepts["Line"]));

			// A plain check throws. The repair pass drops the empty Total list and the loose
			// object, going from three objects to two, after which a plain check passes.
			Assert.Throws<InvalidOperationException>(() => data.CheckValid());
			data.CheckValid(repair: true);
			data.CheckValid();
			Assert.Equal(2, data.ExtractedObjects.Count);
			Assert.False(data.Root.Fields.ContainsKey("Total"));

			var clone = data.Clone();
			Assert.Equal(data, clone);
			Assert.Equal(data.GetHashCode(), clone.GetHashCode());
			// Clone copies the nested objects as well, so the line in the clone is a new instance.
			Assert.NotSame(line, clone.Root.Fields["Lines"][0].ObjectValue);
			clone.Root.Fields.Single.Set(new ExtractedField(currency) { EnumValue = currency.EnumValues[1] });
			// Changing Currency in the clone only must make the two unequal, which shows they
			// share no field lists.
			Assert.NotEqual(data, clone);
		}

		[Fact]
		public void Migrator_LiftsFieldsOfDroppedObject_AndDiscardsTheRest()
		{
			var source = Definition(
				Concept("r", "Root", Field("a", "A", FieldType.String), Field("o", "Obj", FieldType.Concept, FieldCardinalityType.Single, "x")),
				Concept("x", "X", Field("b", "B", FieldType.String), Field("c", "C", FieldType.String)));
			source.SetReadOnly();
			// The target drops concept X and puts field B on the root itself.
			var target = Definition(Concept("r", "Root", Field("a", "A", FieldType.String), Field("b", "B", FieldType.String)));
			target.SetReadOnly();
			var data = new ExtractedData(source) { Root = new ExtractedObject(source.Root) };
			Value(data.Root, "A", "a1");
			var x = new ExtractedObject(source.Concepts["X"]);
			Value(x, "B", "b1");
			var c = Value(x, "C", "c1");
			var obj = Value(data.Root, "Obj", x);

			var migrator = new DataMigrator(target, data);
			// B's value "b1" is lifted onto the root. C has no place in the target and is
			// discarded, and so is the Obj field that held X.
			var result = migrator.Migrate();

			Assert.Same(target, result.DocumentDefinition);
			Assert.Equal("a1", result.Root.Fields.Single["A"].StringValue);
			Assert.Equal("b1", result.Root.Fields.Single["B"].StringValue);
			// Only the root object is left.
			Assert.Single(result.ExtractedObjects);
			Assert.Equal(new[] { c, obj }, migrator.DiscardedFields.OrderBy(f => f.ConceptField.Name));
			result.CheckValid();
		}
	}
}
