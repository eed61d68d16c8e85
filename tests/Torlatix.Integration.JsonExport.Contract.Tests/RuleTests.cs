/*
 * Checks the rules the contract model keeps and how it fails. A frozen definition refuses edits,
 * and renames keep name lookups current. Repair drops what a definition cannot use. Fields refuse
 * values their definition does not allow, both in code and when read from JSON. The JSON readers
 * reject malformed input with JsonSerializationException, and the migrator reports what it cannot
 * carry over. Invoice builds a fresh, writable definition for each test. Structure is part of the
 * same definition in JSON form, so hand-written data JSON can start with it.
 */
using System;
using Newtonsoft.Json;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;
using Xunit;
using static Torlatix.Integration.JsonExport.Contract.Tests.Defs;

namespace Torlatix.Integration.JsonExport.Contract.Tests
{
	/// <summary>The rules and error paths the three jobs rest on.</summary>
	public class RuleTests
	{
		/// <summary>
		/// Returned still writable, so tests can change it first. Tests that build data call
		/// SetReadOnly themselves.
		/// </summary>
		private static DocumentDefinition Invoice()
		{
			var currency = Field("c", "Currency", FieldType.Enum);
			currency.EnumValues = new[] { new EnumValue(new OID("eur"), "EUR") };
			return Definition(Concept("r", "Invoice", Field("n", "Number", FieldType.String), currency,
				Field("l", "Line", FieldType.Concept, FieldCardinalityType.Single, "li")),
				Concept("li", "LineItem", Field("d", "Description", FieldType.String)));
		}

		/// <summary>
		/// Holds Number and Currency but not the Line field or the LineItem concept. A Min 0, Max 1
		/// pair is how Single is written.
		/// </summary>
		private const string Structure = "\"DocumentDefinition\": { \"RootConcept\": { \"Id\": \"r\", \"Name\": \"Invoice\", \"Fields\": [" +
			"{ \"Id\": \"n\", \"Name\": \"Number\", \"Type\": \"String\", \"Cardinality\": { \"Min\": 0, \"Max\": 1 } }," +
			"{ \"Id\": \"c\", \"Name\": \"Currency\", \"Type\": \"Enum\", \"EnumValues\": [ { \"Id\": \"eur\", \"Name\": \"EUR\" } ], \"Cardinality\": { \"Min\": 0, \"Max\": 1 } } ] } }";

		[Fact]
		public void ReadOnlyDefinition_RefusesChanges()
		{
			var definition = Invoice();
			// Data cannot be built on a definition that is still writable.
			Assert.Throws<ArgumentException>(() => new ExtractedData(definition));
			definition.SetReadOnly();

			// Once frozen, every kind of edit throws: adding a concept, renaming, adding a field
			// and changing a field's type.
			Assert.Throws<InvalidOperationException>(() => definition.Concepts.Add(Concept("z", "Z")));
			Assert.Throws<InvalidOperationException>(() => definition.Root.Name = "Other");
			Assert.Throws<InvalidOperationException>(() => definition.Root.Fields.Add(Field("x", "X", FieldType.String)));
			Assert.Throws<InvalidOperationException>(() => definition.Root.Fields["Number"].FieldType = FieldType.Decimal);
			// The clone is writable yet equal to the frozen original, so equality does not look at
			// read-only state.
			var clone = definition.Clone();
			Assert.False(clone.IsReadOnly);
			Assert.Equal(definition, clone);
		}

		[Fact]
		public void Rename_KeepsNameLookupsCurrent()
		{
			var definition = Invoice();
			// Renaming through the object moves its dictionary key, so the old name no longer
			// finds it.
			definition.Concepts["LineItem"].Name = "Row";
			definition.Root.Fields["Number"].Name = "No";

			Assert.False(definition.Concepts.ContainsKey("LineItem"));
			Assert.Equal("li", definition.Concepts["Row"].Id.Value);
			Assert.Equal("n", definition.Root.Fields["No"].Id.Value);
		}

		[Fact]
		public void DefinitionCheckValid_RepairDropsOrphansAndUnknownValueConcepts()
		{
			var definition = Invoice();
			// The orphan concept is not named by any field, and "missing" names no concept.
			definition.Concepts.Add(Concept("o", "Orphan"));
			definition.Root.Fields["Line"].ValueConceptIds.Add(new OID("missing"));

			// Freezing validates first, so an invalid definition cannot be made read-only without
			// repair.
			Assert.Throws<InvalidOperationException>(() => definition.SetReadOnly());
			definition.CheckValid(repair: true);
			definition.SetReadOnly();
			Assert.False(definition.Concepts.ContainsKey("Orphan"));
			// After repair "li" is the only value concept left on Line, and it comes back as the
			// implied one.
			Assert.Equal(new OID("li"), definition.Root.Fields["Line"].GetImpliedValueConceptId());
		}

		[Fact]
		public void NonRepeatableField_RefusesSecondValue()
		{
			var definition = Invoice();
			definition.SetReadOnly();
			var data = new ExtractedData(definition) { Root = new ExtractedObject(definition.Root) };
			Value(data.Root, "Number", "1");

			// A second value on a Single field is refused in code, and so is a JSON list with two
			// entries.
			Assert.Throws<InvalidOperationException>(() => Value(data.Root, "Number", "2"));
			var json = "{" + Structure + ", \"RootObject\": { \"Id\": \"o\", \"Fields\": [ { \"Name\": \"Number\", \"List\": [ { \"Value\": \"1\" }, { \"Value\": \"2\" } ] } ] } }";
			Assert.Throws<InvalidOperationException>(() => JsonConvert.DeserializeObject<ExtractedData>(json));
		}

		[Fact]
		public void UnknownEnumValue_IsRefused()
		{
			var definition = Invoice();
			definition.SetReadOnly();
			var field = new ExtractedField(definition.Root.Fields["Currency"]);

			// Setting the value by name is checked against the enum list, and "USD" is not on it.
			Assert.Throws<ArgumentException>(() => field.StringValue = "USD");
			// In JSON, enum values are named by id, so "usd" is unknown here.
			var json = "{" + Structure + ", \"RootObject\": { \"Id\": \"o\", \"Fields\": [ { \"Name\": \"Currency\", \"List\": [ { \"EnumValue\": \"usd\" } ] } ] } }";
			var error = Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<ExtractedData>(json));
			Assert.Contains("Unknown enum value usd", error.Message);
		}

		/// <summary>
		/// In order: no DocumentDefinition; no RootObject; root and another object sharing id o; a
		/// field with no Name; EnumValues on a String field; RootConcept given as an array.
		/// </summary>
		[Theory]
		[InlineData("{ \"RootObject\": { \"Id\": \"o\" } }", "Invalid JSON structure")]
		[InlineData("{ " + Structure + ", \"Objects\": [ { \"Id\": \"o\", \"Fields\": [] } ] }", "Invalid JSON structure")]
		[InlineData("{ " + Structure + ", \"RootObject\": { \"Id\": \"o\" }, \"Objects\": [ { \"Id\": \"o\", \"Concept\": \"Invoice\" } ] }", "duplicate id o")]
		[InlineData("{ " + Structure + ", \"RootObject\": { \"Id\": \"o\", \"Fields\": [ { \"List\": [] } ] } }", "Invalid JSON structure")]
		[InlineData("{ \"DocumentDefinition\": { \"RootConcept\": { \"Id\": \"r\", \"Fields\": [ { \"Id\": \"f\", \"Name\": \"F\", \"Type\": \"String\", \"EnumValues\": [ { \"Id\": \"a\" } ] } ] } } }", "EnumValues are not supported")]
		[InlineData("{ \"DocumentDefinition\": { \"RootConcept\": [] } }", "Unexpected JSON token")]
		public void Readers_RejectBrokenStructure(string json, string message)
		{
			var error = Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<ExtractedData>(json));
			Assert.Contains(message, error.Message);
		}

		/// <summary>
		/// A Max of -1 is how the open upper bound of a repeatable field is written.
		/// </summary>
		[Theory]
		[InlineData(FieldCardinalityType.Single, "{\"Min\":0,\"Max\":1}")]
		[InlineData(FieldCardinalityType.Repeatable, "{\"Min\":0,\"Max\":-1}")]
		[InlineData(FieldCardinalityType.RequiredSingle, "{\"Min\":1,\"Max\":1}")]
		[InlineData(FieldCardinalityType.RequiredRepeatable, "{\"Min\":1,\"Max\":-1}")]
		public void CardinalityConverter_MapsMinMaxPairs(FieldCardinalityType cardinality, string json)
		{
			Assert.Equal(json, JsonConvert.SerializeObject(cardinality));
			// Each pair must map both ways: written from the enum and read back to it.
			Assert.Equal(cardinality, JsonConvert.DeserializeObject<FieldCardinalityType>(json));
		}

		[Fact]
		public void CardinalityConverter_RejectsOtherPairs()
		{
			// Any pair outside the four is refused, and the message names it as Min..Max.
			var error = Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<FieldCardinalityType>("{\"Min\":2,\"Max\":5}"));
			Assert.Contains("Unsupported cardinality 2..5", error.Message);
		}

		[Fact]
		public void DefinitionWriter_WritesConceptReachedTwiceInOneField()
		{
			// Field F lists both a and b, and a also leads to b, so b is reached twice. Reading
			// the written JSON back must still give an equal definition.
			var definition = Definition(
				Concept("r", "R", Field("f", "F", FieldType.Concept, FieldCardinalityType.Single, "a", "b")),
				Concept("a", "A", Field("g", "G", FieldType.Concept, FieldCardinalityType.Single, "b")),
				Concept("b", "B", Field("h", "H", FieldType.String)));
			definition.SetReadOnly();

			var json = JsonConvert.SerializeObject(definition);
			Assert.Equal(definition, JsonConvert.DeserializeObject<DocumentDefinition>(json));
		}

		[Fact]
		public void EqualFields_HashAlike()
		{
			var definition = Invoice();
			definition.SetReadOnly();
			var data = new ExtractedData(definition) { Root = new ExtractedObject(definition.Root) };
			var line = new ExtractedObject(definition.Concepts["LineItem"]);
			Value(line, "Description", "Pens");
			Value(data.Root, "Line", line);
			var clone = data.Clone();
			// An empty Number list in the clone keeps the fields equal and their hashes alike, so
			// an empty list counts the same as none.
			clone.Root.Fields.GetOrCreate("Number");
			Assert.Equal(data.Root.Fields, clone.Root.Fields);
			Assert.Equal(data.Root.Fields.GetHashCode(), clone.Root.Fields.GetHashCode());

			// After the nested Description changes, the Line fields still compare equal with equal
			// hashes, so a field holding an object does not compare that object's contents.
			clone.Root.Fields["Line"][0].ObjectValue.Fields.Single["Description"].StringValue = "Paper";
			Assert.Equal(data.Root.Fields["Line"][0], clone.Root.Fields["Line"][0]);
			Assert.Equal(data.Root.Fields["Line"][0].GetHashCode(), clone.Root.Fields["Line"][0].GetHashCode());
		}

		[Fact]
		public void FieldListCollection_RemoveAndContains_OfUnlinkedList_GiveFalse()
		{
			var definition = Invoice();
			definition.SetReadOnly();
			var obj = new ExtractedObject(definition.Root);
			// The list is made apart from obj, so it was never put into its collection.
			var list = new ExtractedFieldList(definition.Root.Fields["Number"]);

			var contains = obj.Fields.Contains(list);
			Assert.False(contains);
			// Both calls give false rather than throwing.
			Assert.False(obj.Fields.Remove(list));
		}

		[Fact]
		public void Migrator_DoesNotMoveFieldsIntoObjectOfAnotherCluster()
		{
			// Amount moves from the root to Line in the target. Line objects are another cluster
			// than the root, so the value is discarded rather than copied into the line.
			var source = Definition(
				Concept("r", "Root", Field("amount", "Amount", FieldType.String), Field("l", "Lines", FieldType.Concept, FieldCardinalityType.Repeatable, "li")),
				Concept("li", "Line", Field("d", "Description", FieldType.String)));
			source.SetReadOnly();
			var target = Definition(
				Concept("r", "Root", Field("l", "Lines", FieldType.Concept, FieldCardinalityType.Repeatable, "li")),
				Concept("li", "Line", Field("d", "Description", FieldType.String), Field("amount", "Amount", FieldType.String)));
			target.SetReadOnly();
			var data = new ExtractedData(source) { Root = new ExtractedObject(source.Root) };
			var amount = Value(data.Root, "Amount", "10");
			var line = new ExtractedObject(source.Concepts["Line"]);
			Value(line, "Description", "Pens");
			Value(data.Root, "Lines", line);

			var migrator = new DataMigrator(target, data);
			var result = migrator.Migrate();

			Assert.Equal(amount, Assert.Single(migrator.DiscardedFields));
			// Description stays with the line, which still has no Amount.
			var migratedLine = Assert.Single(result.Root.Fields["Lines"]).ObjectValue;
			Assert.False(migratedLine.Fields.ContainsKey("Amount"));
		}

		[Fact]
		public void Migrator_ReportsDataOfObjectsNotReachedFromRoot()
		{
			var definition = Invoice();
			definition.SetReadOnly();
			var data = new ExtractedData(definition) { Root = new ExtractedObject(definition.Root) };
			Value(data.Root, "Number", "1");
			var orphan = new ExtractedObject(definition.Concepts["LineItem"]);
			var lost = Value(orphan, "Description", "Pens");
			// The object is in ExtractedObjects, but no field of the root points to it.
			data.ExtractedObjects.Add(orphan);

			var migrator = new DataMigrator(definition, data);
			var result = migrator.Migrate();

			// Its field is reported as discarded, while the root's own data migrates as it was.
			Assert.Equal(lost, Assert.Single(migrator.DiscardedFields));
			Assert.Equal("1", result.Root.Fields.Single["Number"].StringValue);
		}
	}
}
