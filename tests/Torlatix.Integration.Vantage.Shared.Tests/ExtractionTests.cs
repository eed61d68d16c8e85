/*
 * Builds one ExtractedData sample by hand from the export contract classes and checks how it is
 * flattened: by the ExtractedFields extension and by ExtractionDataConverter's value and
 * definition maps. It also checks GetPossibleFields over a skill's FieldDto tree. Sample first
 * defines the concepts and fields, calls SetReadOnly on the definition, and only then fills in
 * values. The helpers Concept, Field, Object and Add keep ids and nesting consistent. In the
 * asserts nested names are joined with "::"; ExtractedFields indexes repeated values as "[n]",
 * while the maps gather them into one list per key.
 */
using System.Collections.Generic;
using System.Linq;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;
using Torlatix.Integration.Vantage.Shared.PublicApi;
using Torlatix.Integration.Vantage.Shared.PublicApi.Models;
using Xunit;
using SkillFieldType = Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FieldType;
using FieldDto = Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FieldDto;

namespace Torlatix.Integration.Vantage.Shared.Tests
{
	/// <summary>
	/// ExtractionDataConverter's maps and JsonExportExtensions.ExtractedFields over extracted data built
	/// with the 003 contract classes.
	/// </summary>
	public class ExtractionTests
	{
		/// <summary>
		/// Root fields Total (with an annotation), Line (two values), Paid, Status (enum), Secret (hidden),
		/// one Invoice object with Number and two Table rows with Column.
		/// </summary>
		private static ExtractedData Sample()
		{
			// Root concept Doc, plus two concepts Invoice and Row that each hold one string field.
			var definition = new DocumentDefinition();
			var root = new Concept { Id = new OID("doc"), Name = "Doc" };
			definition.Root = root;
			var invoice = Concept(definition, "Invoice", "Number");
			var row = Concept(definition, "Row", "Column");
			var total = Field(root, "Total", FieldType.Decimal);
			var line = Field(root, "Line", FieldType.String, true);
			var paid = Field(root, "Paid", FieldType.Boolean);
			var status = Field(root, "Status", FieldType.Enum);
			status.EnumValues.Add(new EnumValue(new OID("open"), "Open"));
			status.EnumValues.Add(new EnumValue(new OID("closed"), "Closed"));
			var secret = Field(root, "Secret", FieldType.String);
			secret.Hidden = true;
			var invoiceField = Field(root, "Invoice", FieldType.Concept);
			// A concept-typed field names its value concept by id; Invoice holds a single object
			// and Table is repeatable.
			invoiceField.ValueConceptIds.Add(invoice.Id);
			var table = Field(root, "Table", FieldType.Concept, true);
			table.ValueConceptIds.Add(row.Id);
			// Called after every concept and field is added; the ExtractedData below is built over
			// this definition.
			definition.SetReadOnly();

			var data = new ExtractedData(definition) { Root = new ExtractedObject(definition.Root) };
			var totalValue = new ExtractedField(total) { StringValue = "120.50" };
			// RawValue "120,50" differs from the value "120.50", so the map test can tell the two
			// apart.
			totalValue.Annotations.Add(new Annotation { RawValue = "120,50" });
			Add(data.Root, totalValue);
			// Both values of the repeatable Line field go under the same field key.
			Add(data.Root, new ExtractedField(line) { StringValue = "a" }, new ExtractedField(line) { StringValue = "b" });
			Add(data.Root, new ExtractedField(paid) { BooleanValue = true });
			Add(data.Root, new ExtractedField(status) { StringValue = "Closed" });
			Add(data.Root, new ExtractedField(secret) { StringValue = "x" });
			Add(data.Root, Object(invoiceField, invoice, "INV-1"));
			Add(data.Root, Object(table, row, "r0"), Object(table, row, "r1"));
			return data;
		}

		/// <summary>
		/// Creates a concept whose id equals its name, with one string field, and registers it in
		/// Concepts rather than as the root.
		/// </summary>
		private static Concept Concept(DocumentDefinition definition, string name, string stringField)
		{
			var concept = new Concept { Id = new OID(name), Name = name };
			Field(concept, stringField, FieldType.String);
			definition.Concepts.Add(concept);
			return concept;
		}

		/// <summary>
		/// The id is "&lt;concept name&gt;/&lt;field name&gt;", for example "Doc/Total"; repeatable
		/// selects Repeatable cardinality, otherwise Single.
		/// </summary>
		private static ConceptField Field(Concept concept, string name, FieldType type, bool repeatable = false)
		{
			var field = new ConceptField
			{
				Id = new OID(concept.Name + "/" + name), Name = name, FieldType = type,
				Cardinality = repeatable ? FieldCardinalityType.Repeatable : FieldCardinalityType.Single
			};
			concept.Fields.Add(field);
			return field;
		}

		/// <summary>
		/// Uses concept.Fields.Single(), so it only suits concepts with exactly one field, as the
		/// Concept helper makes them.
		/// </summary>
		private static ExtractedField Object(ConceptField field, Concept concept, string value)
		{
			var obj = new ExtractedObject(concept);
			Add(obj, new ExtractedField(concept.Fields.Single()) { StringValue = value });
			return new ExtractedField(field) { ObjectValue = obj };
		}

		/// <summary>
		/// All values are stored under the ConceptField of the first one, so each call must pass at
		/// least one value, and every value must belong to the same field.
		/// </summary>
		private static void Add(ExtractedObject obj, params ExtractedField[] fields) =>
			obj.Fields.GetOrCreate(fields[0].ConceptField).AddRange(fields);

		[Fact]
		public void ExtractedFields_FlattensSingleAndSeveralValuesObjectsAndTables()
		{
			var document = new ExtractedDataDocument { ExtractedData = Sample() };

			var fields = document.ExtractedFields();

			// Repeated root values get "[i]", a single object gives "Invoice::Number" and repeated
			// objects give "Table[i]::Column". The hidden Secret is still included.
			Assert.Equal(new Dictionary<string, object>
			{
				["Total"] = "120.50", ["Line[0]"] = "a", ["Line[1]"] = "b", ["Paid"] = true, ["Status"] = "Closed",
				["Secret"] = "x", ["Invoice::Number"] = "INV-1", ["Table[0]::Column"] = "r0", ["Table[1]::Column"] = "r1"
			}, fields.OrderBy(f => f.Key).ToDictionary(f => f.Key, f => f.Value));
			// A document without ExtractedData yields null, not an empty dictionary.
			Assert.Null(new ExtractedDataDocument().ExtractedFields());
		}

		[Fact]
		public void CreateValueFieldsMap_ReadsValueRawValueBooleanAndEnumName()
		{
			var map = ExtractionDataConverter.CreateValueFieldsMap(Sample().Root);

			// Map keys carry no index: all repeats sit in one list under a key, for example
			// "Table::Column" holds r0 and r1.
			Assert.Equal("120,50", map["Total"][0].RawValue);
			Assert.Equal(new[] { "a", "b" }, map["Line"].Select(v => v.Value));
			// The second Line value's sibling has no annotation, so its RawValue stays null.
			Assert.Null(map["Line"][0].RawValue);
			Assert.True(map["Paid"][0].BooleanValue);
			Assert.Equal("Closed", map["Status"][0].EnumValue);
			Assert.Equal(new[] { "r0", "r1" }, map["Table::Column"].Select(v => v.Value));
		}

		[Fact]
		public void Maps_LeaveOutHiddenFieldsOnlyWhenAsked()
		{
			var data = Sample();

			var values = ExtractionDataConverter.CreateValueFieldsMap(data.Root);
			// Passing true leaves out hidden fields; the map built from values and the one built
			// from the definition give the same keys either way.
			var visibleValues = ExtractionDataConverter.CreateValueFieldsMap(data.Root, true);
			var definition = ExtractionDataConverter.CreateDocumentDefinitionFieldsMap(data.DocumentDefinition);
			var visibleDefinition = ExtractionDataConverter.CreateDocumentDefinitionFieldsMap(data.DocumentDefinition, true);

			var all = new[] { "Invoice::Number", "Line", "Paid", "Secret", "Status", "Table::Column", "Total" };
			Assert.Equal(all, values.Keys.OrderBy(k => k));
			Assert.Equal(all, definition.Keys.OrderBy(k => k));
			Assert.Equal(all.Where(k => k != "Secret"), visibleValues.Keys.OrderBy(k => k));
			Assert.Equal(all.Where(k => k != "Secret"), visibleDefinition.Keys.OrderBy(k => k));
		}

		[Fact]
		public void GetPossibleFields_RepeatableGroupsGiveColumnsAndContainersNoField()
		{
			// Children is set to null when none are given, so leaf fields carry no child list.
			FieldDto F(string name, SkillFieldType type, bool? repeatable = null, params FieldDto[] children) =>
				new FieldDto { Name = name, Type = type, IsRepeatable = repeatable, Children = children.Length == 0 ? null : children };
			var skillFields = new[]
			{
				F("Number", SkillFieldType.Text),
				F("Address", SkillFieldType.Group, false, F("Street", SkillFieldType.Text), F("Photo", SkillFieldType.Picture)),
				F("Options", SkillFieldType.CheckmarkGroup, null, F("Express", SkillFieldType.Checkmark)),
				F("Items", SkillFieldType.Group, true, F("Name", SkillFieldType.Text), F("Price", SkillFieldType.Number))
			};
			var fields = new List<FieldDefinition>();
			var repeatableFields = new List<FieldDefinition>();

			ExtractionDataConverter.GetPossibleFields(skillFields, fields, repeatableFields);

			// Children of a non-repeatable group or checkmark group become "Parent::Child" entries
			// while the container itself is not listed, and the Picture field Photo is absent.
			// Children of a repeatable group go to repeatableFields instead.
			Assert.Equal(new[] { "Number", "Address::Street", "Options::Express" }, fields.Select(f => f.FullName));
			Assert.Equal(new[] { "Items::Name", "Items::Price" }, repeatableFields.Select(f => f.FullName));
		}
	}
}
