/*
 * Hooks DocumentDefinition into Newtonsoft.Json serialization. Each read or write builds a fresh
 * DocumentDefinitionReader or DocumentDefinitionWriter around the given reader or writer and
 * serializer, so no state is kept between calls.
 */
using Newtonsoft.Json;
using System;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
	public class DocumentDefinitionConverter : JsonConverter<DocumentDefinition>
	{
		public override DocumentDefinition ReadJson(JsonReader reader, Type objectType, DocumentDefinition existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			return new DocumentDefinitionReader(reader, serializer).Read();
		}

		public override void WriteJson(JsonWriter writer, DocumentDefinition documentDefinition, JsonSerializer serializer)
		{
			new DocumentDefinitionWriter(writer, serializer).WriteJson(documentDefinition);
		}
	}
}
