/*
 * Rebuilds a DocumentDefinition from JSON by walking tokens by hand. Read handles the top-level
 * object, ReadConcept and ReadField each handle one object, and ReadConceptList and ReadFieldList
 * handle arrays. Every concept parsed anywhere is added to the single DocumentDefinition.Concepts
 * collection, including concepts nested in a field's ValueConcepts, so a later ValueConceptIds
 * entry can point to it. Each loop runs until the current token is the closing brace or bracket,
 * so every case must consume its whole property. Unknown properties go to Skip.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
	public class DocumentDefinitionReader
	{
		public DocumentDefinitionReader(JsonReader reader, JsonSerializer serializer)
		{
			Reader = reader;
			Serializer = serializer;
			DocumentDefinition = new DocumentDefinition();
		}

		public JsonReader Reader { get; }

		public JsonSerializer Serializer { get; }

		public DocumentDefinition DocumentDefinition { get; }

		public DocumentDefinition Read()
		{
			Reader.Accept(JsonToken.StartObject);
			while (Reader.TokenType != JsonToken.EndObject)
			{
				switch (Reader.ReadPropertyName())
				{
					// The version number is read only to move past it; its value is not used.
					case "Version":
						Reader.ReadValue<int>(Serializer);
						break;
					case "RootConcept":
						// The root concept is set as Root and also registered in Concepts, so it
						// can be found by id like any other concept.
						var root = ReadConcept();
						DocumentDefinition.Root = root;
						DocumentDefinition.Concepts.Add(root);
						break;
					case "Concepts":
						ReadConceptList();
						break;
					default:
						Reader.Skip();
						break;
				}
			}
			return DocumentDefinition;
		}

		// conceptIdList is used only for reading concept value list which is deserialized as two collections 
		// "ValueConcepts" of concepts definitions and "ValueConceptIds" with ids of concepts that are defined earlier and no need to redefine
		private void ReadConceptList(List<OID> conceptIdList = null)
		{
			Reader.Accept(JsonToken.StartArray);
			while (Reader.TokenType != JsonToken.EndArray)
			{
				var concept = ReadConcept();
				DocumentDefinition.Concepts.Add(concept);
				if (conceptIdList != null)
					conceptIdList.Add(concept.Id);
			}
			Reader.Accept(JsonToken.EndArray);
		}

		private Concept ReadConcept()
		{
			Reader.Accept(JsonToken.StartObject);
			var concept = new Concept();
			while (Reader.TokenType != JsonToken.EndObject)
			{
				switch (Reader.ReadPropertyName())
				{
					case "Id":
						concept.Id = Reader.ReadValue<OID>(Serializer);
						break;
					case "Name":
						concept.Name = Reader.ReadValue<string>(Serializer);
						break;
					case "Fields":
						ReadFieldList(concept);
						break;
					default:
						Reader.Skip();
						break;
				}
			}
			Reader.Accept(JsonToken.EndObject);
			return concept;
		}

		private void ReadFieldList(Concept concept)
		{
			Reader.Accept(JsonToken.StartArray);
			while (Reader.TokenType != JsonToken.EndArray)
			{
				var field = ReadField();
				concept.Fields.Add(field);
			}
			Reader.Accept(JsonToken.EndArray);
		}

		private ConceptField ReadField()
		{
			Reader.Accept(JsonToken.StartObject);
			var field = new ConceptField();
			// Enum values and value-concept ids are collected in locals and checked only after the
			// whole object has been read, because Type may come after them in the JSON.
			List<EnumValue> enumValues = null;
			List<OID> valueConceptIds = null;
			while (Reader.TokenType != JsonToken.EndObject)
			{
				switch (Reader.ReadPropertyName())
				{
					case "Id":
						field.Id = Reader.ReadValue<OID>(Serializer);
						break;
					case "Name":
						field.Name = Reader.ReadValue<string>(Serializer);
						break;
					case "Type":
						field.FieldType = Reader.ReadEnum<FieldType>(Serializer);
						break;
					case "EnumValues":
						enumValues = Reader.ReadValue<List<EnumValue>>(Serializer);
						break;
					case "ValueConcepts":
						// ValueConcepts and ValueConceptIds may both appear, in either order, and
						// they feed one list: whichever comes first supplies the list and the
						// other appends to it. For example, ValueConcepts [A] followed by
						// ValueConceptIds [B] gives [A.Id, B].
						if (valueConceptIds == null)
							valueConceptIds = new List<OID>();
						ReadConceptList(valueConceptIds);
						break;
					case "ValueConceptIds":
						var conceptIdsList = Reader.ReadValue<List<OID>>(Serializer);
						if (valueConceptIds == null)
							valueConceptIds = conceptIdsList;
						else
							valueConceptIds.AddRange(conceptIdsList);
						break;
					case "Cardinality":
						field.Cardinality = Reader.ReadValue<FieldCardinalityType>(Serializer);
						break;
					// obsolete
					case "IsExported":
						// IsExported is the inverse of Hidden. If both are present, whichever
						// comes later wins.
						field.Hidden = !Reader.ReadValue<bool>(Serializer);
						break;
					case "Hidden":
						field.Hidden = Reader.ReadValue<bool>(Serializer);
						break;
					default:
						Reader.Skip();
						break;
				}
			}

			// Empty lists are dropped silently. A non-empty list on a field of the wrong Type
			// raises a serialization exception.
			if (enumValues != null && enumValues.Any())
			{
				if (field.FieldType != FieldType.Enum)
					Reader.ThrowSerializationException($"EnumValues are not supported for field type {field.FieldType}");
				field.EnumValues = enumValues;
			}

			if (valueConceptIds != null && valueConceptIds.Any())
			{
				if (field.FieldType != FieldType.Concept)
					Reader.ThrowSerializationException($"ValueConceptIds are not supported for field type {field.FieldType}");
				field.ValueConceptIds = valueConceptIds;
			}

			Reader.Accept(JsonToken.EndObject);
			return field;
		}
	}
}
