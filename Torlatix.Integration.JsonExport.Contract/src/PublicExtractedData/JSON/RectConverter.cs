/*
 * Writes a Rect as a four-number JSON array in the order Left, Top, Right, Bottom, and reads the
 * same order back. For example, [10, 20, 110, 70] gives Left 10, Top 20, Right 110 and Bottom 70.
 */
using System;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.Primitives;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
    /// <summary>
    ///   Converter for <see cref="Rect" />.
    /// </summary>
    public class RectConverter : JsonConverter<Rect>
    {
        /// <inheritdoc />
        public override Rect ReadJson(JsonReader reader, Type objectType, Rect existingValue, bool hasExistingValue,
            JsonSerializer serializer)
        {
            reader.Accept(JsonToken.StartArray);
            // Object initializers assign in textual order, so the four reads consume array slots
            // in this order. Reordering these lines, or those in WriteJson, swaps coordinates.
            var result = new Rect
                         {
                             Left = reader.ReadValue<int>(serializer),
                             Top = reader.ReadValue<int>(serializer),
                             Right = reader.ReadValue<int>(serializer),
                             Bottom = reader.ReadValue<int>(serializer)
                         };
            // After the fourth number the reader must be on EndArray, so a five-number array fails
            // here. The reader is left on EndArray, where Json.NET expects a converter to stop.
            reader.AssertTokenType(JsonToken.EndArray);
            return result;
        }

        /// <inheritdoc />
        public override void WriteJson(JsonWriter writer, Rect rect, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            writer.WriteValue(rect.Left);
            writer.WriteValue(rect.Top);
            writer.WriteValue(rect.Right);
            writer.WriteValue(rect.Bottom);
            writer.WriteEndArray();
        }
    }
}
