/*
 * Hooks ExtractedData into Newtonsoft.Json serialization by creating a new ExtractedDataReader or
 * ExtractedDataWriter per call. The reader receives the JsonReader in Read rather than in its
 * constructor.
 */
using Newtonsoft.Json;
using System;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
	public class ExtractedDataConverter : JsonConverter<ExtractedData>
	{
		public override ExtractedData ReadJson(JsonReader reader, Type objectType, ExtractedData existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			return new ExtractedDataReader(serializer).Read(reader);
		}

		public override void WriteJson(JsonWriter writer, ExtractedData extractedData, JsonSerializer serializer)
		{
			new ExtractedDataWriter(writer, serializer).WriteJson(extractedData);
		}
	}
}
