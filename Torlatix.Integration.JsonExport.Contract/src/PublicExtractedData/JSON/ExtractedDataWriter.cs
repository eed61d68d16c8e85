/*
 * Writes ExtractedData in the layout ExtractedDataReader expects: DocumentDefinition first, then
 * RootObject, then any objects not yet written under Objects, ordered by Id. _writtenObjects is
 * reset on each WriteJson call and ensures each object is written in full only once. An object is
 * inlined at its first reference as a field value, and each later reference writes only its Id,
 * which the reader resolves either at once or after the document ends.
 */
using CodeJam;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
	public class ExtractedDataWriter
	{
		private ISet<OID> _writtenObjects;

		public ExtractedDataWriter(JsonWriter writer, JsonSerializer serializer)
		{
			Writer = writer;
			Serializer = serializer;
		}

		public JsonWriter Writer { get; }

		public JsonSerializer Serializer { get; }

		public void WriteJson(ExtractedData extractedData)
		{
			_writtenObjects = new HashSet<OID>();
			Writer.WriteStartObject();
			Writer.WriteProperty(nameof(ExtractedData.DocumentDefinition),extractedData.DocumentDefinition, Serializer);
			Writer.WritePropertyName("RootObject");
			// The root is written with the root concept id as its implied concept, so its
			// ConceptId can be left out.
			WriteJson(extractedData.Root, extractedData.DocumentDefinition.Root.Id);
			var extractedObjectsWritten = false;
			foreach (var extractedObject in extractedData.ExtractedObjects.OrderBy(x => x.Id))
			{
				if (_writtenObjects.Contains(extractedObject.Id))
					continue;
				if (!extractedObjectsWritten)
				{
					Writer.WritePropertyName("Objects");
					Writer.WriteStartArray();
					extractedObjectsWritten = true;
				}
				WriteJson(extractedObject);
			}
			if (extractedObjectsWritten)
				Writer.WriteEndArray();
			Writer.WriteEndObject();
		}

		private void WriteJson(ExtractedObject obj, OID? valueConceptId = null)
		{
			// Writing an object twice is treated as a bug. WriteObjectValue and the top-level loop
			// check _writtenObjects before calling here.
			Code.BugIf(_writtenObjects.Contains(obj.Id), "Object {0} is already written", obj.Id);
			_writtenObjects.Add(obj.Id);
			Writer.WriteStartObject();
			Writer.WriteProperty(nameof(ExtractedObject.Id), obj.Id, Serializer);

			// The concept is written by Name when it has one. Otherwise ConceptId is written,
			// unless it equals the implied value concept that the reader will supply. Example: a
			// nameless root concept written as RootObject produces neither property.
			if (!string.IsNullOrEmpty(obj.Concept.Name))
				Writer.WriteProperty(nameof(ExtractedObject.Concept), obj.Concept.Name, Serializer);
			else if (!valueConceptId.HasValue || obj.Concept.Id != valueConceptId)
				Writer.WriteProperty("ConceptId", obj.Concept.Id, Serializer);

			WriteAnnotations(obj.Annotations);
			Writer.WritePropertyName(nameof(ExtractedObject.Fields));
			Writer.WriteStartArray();
			foreach (var fieldList in obj.Fields)
				WriteJson(fieldList);
			Writer.WriteEndArray();
			Writer.WriteEndObject();
		}

		private void WriteAnnotations(AnnotationsCollection annotations)
		{
			if (annotations.Count == 0)
				return;
			Writer.WritePropertyName("Annotations");
			Writer.WriteStartArray();
			foreach (var annotation in annotations)
			{
				Serializer.Serialize(Writer, annotation);
			}
			Writer.WriteEndArray();
		}

		private void WriteJson(ExtractedFieldList fieldList)
		{
			// Empty field lists are left out. A non-empty list identifies its concept field by
			// Name, which the reader accepts along with FieldId.
			if (fieldList.Count == 0)
				return;
			Writer.WriteStartObject();
			Writer.WriteProperty("Name", fieldList.ConceptField.Name, Serializer);
			Writer.WritePropertyName("List");
			Writer.WriteStartArray();
			foreach (var field in fieldList)
				WriteJson(field);
			Writer.WriteEndArray();
			Writer.WriteEndObject();
		}

		private void WriteJson(ExtractedField field)
		{
			Writer.WriteStartObject();
			Writer.WriteProperty(nameof(ExtractedField.Id), field.Id, Serializer);
			WriteAnnotations(field.Annotations);
			switch (field.FieldType)
			{
				case FieldType.Enum:
					// Enum values are written by name under Value, and null values of any type are
					// omitted.
					if (field.EnumValue != null)
						Writer.WriteProperty("Value", field.EnumValue.Value.Name, Serializer);
					break;
				case FieldType.Boolean:
					if (field.BooleanValue != null)
						Writer.WriteProperty("Value", field.BooleanValue, Serializer);
					break;
				case FieldType.Concept:
					WriteObjectValue(field);
					break;
				default:
					if (field.StringValue != null)
						Writer.WriteProperty("Value", field.StringValue, Serializer);
					break;
			}
			// The verification flags are written only when true.
			if (field.IsVerified)
				Writer.WriteProperty(nameof(ExtractedField.IsVerified), field.IsVerified, Serializer);
			if (field.NeedVerification)
				Writer.WriteProperty(nameof(ExtractedField.NeedVerification), field.NeedVerification, Serializer);
			Writer.WriteEndObject();
		}

		private void WriteObjectValue(ExtractedField field)
		{
			var obj = field.ObjectValue;
			if (obj == null)
				return;
			// An object that has already been written is referenced by its Id. Otherwise it is
			// written inline here, with the field's implied value concept passed along.
			if (_writtenObjects.Contains(obj.Id))
				Writer.WriteProperty("Value", obj.Id, Serializer);
			else
			{
				Writer.WritePropertyName("Value");
				WriteJson(obj, field.ConceptField.GetImpliedValueConceptId());
			}
		}
	}
}
