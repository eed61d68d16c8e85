/*
 * Reads ExtractedData from JSON and accepts both current and older property names.
 * DocumentDefinition must come before RootObject and Objects, because every object resolves its
 * concept and fields against it. An object can appear inline as a field value or be referenced by
 * a string id. Each object read is registered in ExtractedObjects, and references to ids not yet
 * seen are queued in _fieldObjectLinks. LinkFieldObjects resolves that queue once the whole
 * document has been read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
	public class ExtractedDataReader
	{
		private readonly JsonSerializer _serializer;
		/// <summary>
		/// Holds pending (field, id) pairs for references met before the referenced object was
		/// read. ConvertObjectValue fills it and Read drains it.
		/// </summary>
		private readonly List<(ExtractedField field, OID objectId)> _fieldObjectLinks = new List<(ExtractedField, OID)>();

		public ExtractedDataReader(JsonSerializer serializer)
		{
			_serializer = serializer;
		}

		public ExtractedData ExtractedData { get; private set; }

		public DocumentDefinition DocumentDefinition => ExtractedData?.DocumentDefinition;

		public int? Version { get; set; }

		public ExtractedData Read(JsonReader reader)
		{
			reader.AssertTokenType(JsonToken.StartObject);
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
			{
				switch (GetPropertyName(reader))
				{
					case "DocumentDefinition":
					case "DataStructure": // old name for compatibility
						var documentDefinition = reader.ReadPropertyValue<DocumentDefinition>(_serializer);
						documentDefinition.SetReadOnly();
						ExtractedData = new ExtractedData(documentDefinition);
						break;
					case "RootObject":
						if (ExtractedData == null)
							reader.ThrowStructureValidationException(nameof(ExtractedData.DocumentDefinition), "RootObject");
						// The root object's concept is implied by the definition's root, so the
						// JSON may omit it.
						ExtractedData.Root = reader.ReadPropertyObject(r => ReadObject(r, ExtractedData.DocumentDefinition.Root.Id));
						break;
					case "Objects":
						if (ExtractedData == null)
							reader.ThrowStructureValidationException(nameof(ExtractedData.DocumentDefinition), "Objects");
						// Objects in the top-level array get no implied concept, so each must name
						// one through Concept or ConceptId before its Fields.
						ExtractedData.ExtractedObjects.AddRange(reader.ReadPropertyArray(r => ReadObject(r)));
						break;
					default:
						reader.Skip();
						break;
				}
			}
			// Deferred links are resolved only after every object exists, and any id still missing
			// throws. The list is then cleared so that a later Read on the same instance does not
			// apply them again.
			LinkFieldObjects(reader);
			_fieldObjectLinks.Clear();
			return ExtractedData;
		}

		private void LinkFieldObjects(JsonReader reader)
		{
			foreach (var fieldLink in _fieldObjectLinks)
			{
				var (field, objectId) = fieldLink;
				if (!ExtractedData.ExtractedObjects.TryGetValue(objectId, out var obj))
					reader.ThrowSerializationException($"Object with id {objectId} is not found.");
				field.ObjectValue = obj;
			}
		}

		private ExtractedObject ReadObject(JsonReader reader, OID? valueConceptId = null)
		{
			// The implied concept comes from the caller, either the root concept or a field's
			// value concept. An explicit Concept or ConceptId must match it, or reading fails.
			Concept objectConcept = valueConceptId.HasValue ? DocumentDefinition.Concepts[valueConceptId.Value] : null;
			string id = null;
			var annotations = new AnnotationsCollection();
			IEnumerable<ExtractedFieldList> fieldLists = null;
			reader.AssertTokenType(JsonToken.StartObject);
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
			{
				// When a concept property is consumed here, the reader is left on its value.
				// GetPropertyName below then returns null, so the switch takes the default branch.
				if (TryReadConceptById(reader, out var concept) && concept != null)
				{
					if (objectConcept != null && objectConcept.Id != concept.Id)
						reader.ThrowSerializationException("Extracted object concept mismatch");
					objectConcept = concept;
				}
				switch (GetPropertyName(reader))
				{
					case "Id":
						id = reader.ReadAsString();
						break;
					case "Annotation":  // old name for compatibility
					case "Annotations":
						annotations = TryReadAnnotations(reader);
						break;
					case "Fields":
					case "ExtractedFieldLists":
						// Fields must come after the concept is known, either implied or set by an
						// earlier Concept or ConceptId property.
						if (objectConcept == null)
							reader.ThrowStructureValidationException("Fields", nameof(ExtractedObject.Concept));
						fieldLists = reader.ReadPropertyArray(r => ReadFieldsList(r, objectConcept));
						break;
					default:
						reader.Skip();
						break;
				}
			}

			var extractedObject = new ExtractedObject(objectConcept)
			{
				Id = new OID(id),
			};

			if (fieldLists != null)
				extractedObject.Fields.AddRange(fieldLists);
			if (annotations != null)
				extractedObject.Annotations.AddRange(annotations);

			// An object is registered only after its fields are read, so inline child objects are
			// registered before their parent. A child that refers back to its parent by id is
			// therefore resolved through _fieldObjectLinks.
			if (ExtractedData.ExtractedObjects.ContainsKey(extractedObject.Id))
				reader.ThrowSerializationException($"Object with duplicate id {extractedObject.Id}");

			ExtractedData.ExtractedObjects.Add(extractedObject);

			return extractedObject;
		}

		private ExtractedFieldList ReadFieldsList(JsonReader reader, Concept objectConcept)
		{
			ConceptField conceptField = null;
			ExtractedFieldList fieldList = null;
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
			{
				switch (GetPropertyName(reader))
				{
					case "Name":
						// A field list names its concept field by Name or by FieldId, and that
						// property must come before List.
						conceptField = objectConcept.Fields[reader.ReadAsString()];
						break;
					case "FieldId":
						conceptField = objectConcept.Fields[new OID(reader.ReadAsString())];
						break;
					case "List":
					case "ExtractedFields":
						if (conceptField == null)
							reader.ThrowStructureValidationException("List", "Name");
						fieldList = ReadFieldList(reader, conceptField);
						break;
					default:
						reader.Skip();
						break;
				}
			}
			return fieldList;
		}

		private ExtractedFieldList ReadFieldList(JsonReader reader, ConceptField conceptField)
		{
			var fieldList = new ExtractedFieldList(conceptField);
			fieldList.AddRange(reader.ReadPropertyArray(r => ReadField(r, conceptField)));
			return fieldList;
		}

		// reads Concept as both ObjectConcept and ValueConcept
		private bool TryReadConceptById(JsonReader reader, out Concept concept)
		{
			switch (GetPropertyName(reader))
			{
				case "Concept":
					// Concept looks up the concept with a string key, and ConceptId looks it up
					// with an OID.
					concept = DocumentDefinition.Concepts[reader.ReadAsString()];
					return true;
				case "ConceptId":
					concept = DocumentDefinition.Concepts[new OID(reader.ReadAsString())];
					return true;
				default:
					concept = null;
					return false;
			}
		}

		private AnnotationsCollection TryReadAnnotations(JsonReader reader)
		{
			switch (GetPropertyName(reader))
			{
				// The single obsolete Annotation is wrapped into a one-item collection, or into an
				// empty collection when its value is null.
				case "Annotation": // obsolete
					var annotation = reader.ReadPropertyValue<Annotation>(_serializer);
					if (annotation == null)
						return new AnnotationsCollection();
					return new AnnotationsCollection { annotation };
				case "Annotations":
					return reader.ReadPropertyArrayValue<AnnotationsCollection>(_serializer);
				default:
					return null;
			}
		}

		private ExtractedField ReadField(JsonReader reader, ConceptField conceptField)
		{
			reader.AssertTokenType(JsonToken.StartObject);
			var field = new ExtractedField(conceptField);
			while (reader.Read() && reader.TokenType != JsonToken.EndObject)
			{
				// Any value property is consumed here first. As in ReadObject, the switch then
				// sees a non-property token and takes the default branch.
				TryReadFieldValue(reader, field);
				switch (GetPropertyName(reader))
				{
					case "Id":
						field.Id = new OID(reader.ReadAsString());
						break;
					case "Annotation":  // obsolete
					case "Annotations":
						field.Annotations.AddRange(TryReadAnnotations(reader));
						break;
					case "IsVerified":
						// A JSON null for this flag is stored as false.
						field.IsVerified = reader.ReadAsBoolean().GetValueOrDefault();
						break;
					case "NeedVerification":
						field.NeedVerification = reader.ReadAsBoolean().GetValueOrDefault();
						break;
					default:
						reader.Skip();
						break;
				}
			}
			reader.AssertTokenType(JsonToken.EndObject);
			return field;
		}

		private void TryReadFieldValue(JsonReader reader, ExtractedField extractedField)
		{
			switch (GetPropertyName(reader))
			{
				case "Value":
				case "BooleanValue":
					ReadValueToExtractedField(reader, extractedField);
					break;
				case "EnumValue":
					ReadEnumValueToExtractedField(reader, extractedField);
					break;
			}
		}

		// this method converts JsonReader.ValueType to the type required by extractedField
		private void ReadValueToExtractedField(JsonReader reader, ExtractedField extractedField)
		{
			// The value is interpreted by the concept field's type. Boolean fields read a nullable
			// bool, Concept fields read an object or an id, and every other type is kept as a
			// string.
			switch (extractedField.FieldType)
			{
				case FieldType.Boolean:
					extractedField.BooleanValue = reader.ReadAsBoolean();
					break;
				case FieldType.Concept:
					ConvertObjectValue(reader, extractedField);
					break;
				default:
					extractedField.StringValue = reader.ReadAsString();
					break;
			}
		}

		private void ConvertObjectValue(JsonReader reader, ExtractedField extractedField)
		{
			// The reader must still be on the property name. The next token decides between an
			// inline object and a reference by id.
			reader.AssertTokenType(JsonToken.PropertyName);
			reader.Read(); // read value
			if (reader.TokenType == JsonToken.StartObject)
			{
				extractedField.ObjectValue = ReadObject(reader, extractedField.ConceptField.GetImpliedValueConceptId());
			}
			else if (reader.TokenType == JsonToken.String)
			{
				// If the object for this id has already been read, it is linked at once. Otherwise
				// the pair waits in _fieldObjectLinks until LinkFieldObjects runs.
				var objectId = new OID(reader.Value?.ToString());
				if (ExtractedData.ExtractedObjects.TryGetValue(objectId, out var obj))
					extractedField.ObjectValue = obj;
				else
					_fieldObjectLinks.Add((extractedField, objectId));
			}
			else
			{
				reader.ThrowSerializationException($"Unexpected value token '{reader.TokenType}'.");
			}
		}

		private void ReadEnumValueToExtractedField(JsonReader reader, ExtractedField extractedField)
		{
			// EnumValue holds the id of one of the concept field's enum values, and an unknown id
			// throws.
			var id = new OID(reader.ReadAsString());
			var enumValue = extractedField.ConceptField.FindEnumValueById(id);
			if (enumValue == null)
				reader.ThrowSerializationException($"Unknown enum value {id}");
			extractedField.EnumValue = enumValue;
		}

		private static string GetPropertyName(JsonReader reader)
		{
			// Returns null unless the reader is on a property name, so callers can run the same
			// switch after a value has already been consumed.
			if (reader.TokenType != JsonToken.PropertyName || reader.ValueType != typeof(string))
				return null;
			return reader.Value.ToString();
		}
	}
}
