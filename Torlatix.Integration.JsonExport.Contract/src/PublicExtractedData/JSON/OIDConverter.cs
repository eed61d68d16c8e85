/*
 * Reads an OID from a JSON string token through OID's string constructor and writes its Value
 * back. Any other token, including a null or a number, throws with position info.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
    /// <summary>
    ///   Serializes and deserializes <see cref="OID"/>
    /// </summary>
    public class OIDConverter : JsonConverter<OID>
    {
        /// <inheritdoc />
        public override OID ReadJson(JsonReader reader, Type objectType, OID existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            reader.AssertTokenType(JsonToken.String);
            return new OID(reader.Value.ToString());
        }

        /// <inheritdoc />
        public override void WriteJson(JsonWriter writer, OID value, JsonSerializer serializer)
        {
            writer.WriteValue(value.Value);
        }
    }
}
