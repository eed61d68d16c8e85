/*
 * Reads an OID like OIDConverter does but also accepts an integer token, so a page given as 12 or
 * as "12" becomes an OID built from "12". Writing emits Value as stored.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
    /// <summary>
    ///   Serializes and deserializes <see cref="OID"/>
    /// </summary>
    public class PageConverter : JsonConverter<OID>
    {
        /// <inheritdoc />
        public override OID ReadJson(JsonReader reader, Type objectType, OID existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // For a number, the reader's Value is a boxed integer, and ToString renders its
            // decimal digits.
            if (reader.TokenType == JsonToken.Integer) 
                return new OID(reader.Value.ToString());
            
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
