/*
 * Serializes a DocumentDefinition so that each concept is defined once. The root comes first, then
 * any concept reached through a Concept-typed field, written inline at its first reference, and
 * finally the remaining concepts under Concepts. _writtenConcepts is reset on each WriteJson call
 * and records the ids already emitted. Any later reference becomes an id in ValueConceptIds, which
 * matches how DocumentDefinitionReader treats those ids as pointing to earlier definitions.
 */
using CodeJam;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
	public class DocumentDefinitionWriter
	{
		private ISet<OID> _writtenConcepts;

		public DocumentDefinitionWriter(JsonWriter writer, JsonSerializer serializer)
		{
			Writer = writer;
			Serializer = serializer;
		}

		public JsonWriter Writer { get; }

		public JsonSerializer Serializer { get; }

		public void WriteJson(DocumentDefinition documentDefinition)
		{
			_writtenConcepts = new HashSet<OID>();
			Writer.WriteStartObject();
			Writer.WritePropertyName("RootConcept");
			WriteJson(documentDefinition.Root);
			// The Concepts property is opened only when needed, so it is left out when the root's
			// tree already covered every concept.
			var conceptsCollectionWritten = false;
			foreach (var concept in documentDefinition.Concepts)
			{
				if (_writtenConcepts.Contains(concept.Id))
					continue;
				if (!conceptsCollectionWritten)
				{
					Writer.WritePropertyName("Concepts");
					Writer.WriteStartArray();
					conceptsCollectionWritten = true;
				}
				WriteJson(concept);
			}
			if (conceptsCollectionWritten)
				Writer.WriteEndArray();
			Writer.WriteEndObject();
		}

		private void WriteJson(Concept concept)
		{
			// Writing a concept twice is treated as a bug. Callers check _writtenConcepts before
			// recursing here.
			Code.BugIf(_writtenConcepts.Contains(concept.Id), "Concept {0} is already written", concept.Id);
			_writtenConcepts.Add(concept.Id);
			Writer.WriteStartObject();
			Writer.WriteProperty(nameof(Concept.Id), concept.Id, Serializer);
			Writer.WriteProperty(nameof(Concept.Name), concept.Name, Serializer);
			Writer.WritePropertyName(nameof(Concept.Fields));
			Writer.WriteStartArray();
			foreach (var field in concept.Fields)
				WriteJson(field);
			Writer.WriteEndArray();
			Writer.WriteEndObject();
		}

		private void WriteJson(ConceptField field)
		{
			Writer.WriteStartObject();
			Writer.WriteProperty(nameof(ConceptField.Id), field.Id, Serializer);
			Writer.WriteProperty(nameof(ConceptField.Name), field.Name, Serializer);
			Writer.WriteEnumProperty("Type", field.FieldType, Serializer);
			// EnumValues is written only for Enum fields and value concepts only for Concept
			// fields, matching the type checks in DocumentDefinitionReader. Hidden is written only
			// when true.
			if (field.FieldType == FieldType.Enum)
				Writer.WriteProperty(nameof(ConceptField.EnumValues), field.EnumValues, Serializer);
			if (field.FieldType == FieldType.Concept)
				WriteConceptList(field);
			Writer.WriteProperty(nameof(ConceptField.Cardinality), field.Cardinality, Serializer);
			if (field.Hidden)
				Writer.WriteProperty(nameof(ConceptField.Hidden), field.Hidden, Serializer);
			Writer.WriteEndObject();
		}

		// writes "ValueConcepts" for concepts that are not defined before, and "ValueConceptIds" for id of concepts that are defined before 
		private void WriteConceptList(ConceptField field)
		{
			if (field.ValueConceptIds == null)
				return;
			List<Concept> newConcepts = null;
			List<OID> existingConceptIds = null;
			// The ids are split by whether their concept has already been written. Unwritten ids
			// are resolved to Concept objects through the field's DocumentDefinition.
			foreach (var conceptId in field.ValueConceptIds)
			{
				if (_writtenConcepts.Contains(conceptId))
				{
					if (existingConceptIds == null)
						existingConceptIds = new List<OID>();
					existingConceptIds.Add(conceptId);
				}
				else
				{
					if (newConcepts == null)
						newConcepts = new List<Concept>();
					newConcepts.Add(field.DocumentDefinition.Concepts[conceptId]);
				}
			}
			if (newConcepts != null)
			{
				// After sorting, each concept is checked again, because writing an earlier one may
				// already have written it through its own fields. Example: ids [A, B, C], with A
				// written earlier and B sorting before C, where one of B's fields references C.
				// The output is ValueConcepts [B, with C nested inside] and ValueConceptIds [A,
				// C].
				newConcepts.Sort(ConceptsCollection.ConceptComparer.Instance);
				Writer.WritePropertyName("ValueConcepts");
				Writer.WriteStartArray();
				foreach (var concept in newConcepts)
					if (_writtenConcepts.Contains(concept.Id))
						(existingConceptIds ??= new List<OID>()).Add(concept.Id);
					else
						WriteJson(concept);
				Writer.WriteEndArray();
			}
			if (existingConceptIds != null)
				Writer.WriteProperty("ValueConceptIds", existingConceptIds, Serializer);
		}
	}
}
