/*
 * Builds the contract's definitions and data in a few lines for the tests. Field, Concept and
 * Definition assemble a DocumentDefinition from the root concept down, with the root given apart
 * from the other concepts. The two Value overloads add a string or an object value to an
 * ExtractedObject, creating the field's list on first use. They return the new ExtractedField so
 * tests can compare it later, for example against DataMigrator.DiscardedFields.
 */
using System.Linq;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;

namespace Torlatix.Integration.JsonExport.Contract.Tests
{
	/// <summary>Builds definitions and data in code for the tests.</summary>
	internal static class Defs
	{
		/// <summary>
		/// The trailing ids name the concepts a Concept-typed field may hold, and params lets a
		/// call list them after the cardinality.
		/// </summary>
		public static ConceptField Field(string id, string name, FieldType type,
			FieldCardinalityType cardinality = FieldCardinalityType.Single, params string[] valueConceptIds) =>
			new ConceptField
			{
				Id = new OID(id), Name = name, FieldType = type, Cardinality = cardinality,
				ValueConceptIds = valueConceptIds.Select(x => new OID(x)).ToList(),
			};

		public static Concept Concept(string id, string name, params ConceptField[] fields)
		{
			var concept = new Concept { Id = new OID(id), Name = name };
			concept.Fields.AddRange(fields);
			return concept;
		}

		public static DocumentDefinition Definition(Concept root, params Concept[] others)
		{
			var definition = new DocumentDefinition { Root = root };
			definition.Concepts.AddRange(others);
			return definition;
		}

		public static ExtractedField Value(ExtractedObject obj, string field, string value)
		{
			var result = new ExtractedField(obj.Concept.Fields[field]) { StringValue = value };
			obj.Fields.GetOrCreate(field).Add(result);
			return result;
		}

		public static ExtractedField Value(ExtractedObject obj, string field, ExtractedObject value)
		{
			var result = new ExtractedField(obj.Concept.Fields[field]) { ObjectValue = value };
			obj.Fields.GetOrCreate(field).Add(result);
			return result;
		}
	}
}
