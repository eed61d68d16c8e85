/*
 * Token-level helpers for hand-written Json.NET converters, plus JToken and writer shortcuts.
 * TryAccept, Accept, ReadPropertyName, ReadValue and ReadEnum consume the current token and leave
 * the reader on the next one. The ReadProperty methods start on a PropertyName and stop on the
 * value's closing token or on a Null. Failures go through ThrowSerializationException, so messages
 * carry the JSON path and, when known, the line and position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection.Emit;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
    internal static class JsonSerializationExtentions
    {
        /// <summary>
        /// Always throws. A reader with line info, such as JsonTextReader, contributes the path,
        /// line and position; otherwise only the message is kept. Because the method is void,
        /// callers still write code after the call, which runs only on the success path.
        /// </summary>
        public static void ThrowSerializationException(this JsonReader reader, string message,
            Exception innerException = null)
        {
            if (reader is IJsonLineInfo && ((IJsonLineInfo) reader).HasLineInfo())
            {
                throw new JsonSerializationException(message,
                    reader.Path, ((IJsonLineInfo) reader).LineNumber, ((IJsonLineInfo) reader).LinePosition,
                    innerException);
            }

            throw new JsonSerializationException(message, innerException);
        }

        public static void ThrowStructureValidationException(this JsonReader reader,
            string missedPropertyName, string dependentPropertyName)
        {
            reader.ThrowSerializationException($"Invalid JSON structure: object {missedPropertyName} missed, or should exists before {dependentPropertyName}");
        }

        /// <summary>
        /// On a match it moves past the token and returns true. Otherwise it returns false and
        /// leaves the reader where it was, so callers can probe optional tokens.
        /// </summary>
        public static bool TryAccept(this JsonReader reader, JsonToken tokenType)
        {
            if (reader.TokenType != tokenType)
                return false;
            reader.Read();
            return true;
        }

        public static void AssertTokenType(this JsonReader reader, JsonToken tokenType)
        {
            if (reader.TokenType != tokenType)
                reader.ThrowSerializationException(
                    $"Unexpected JSON token {reader.TokenType}, expected {tokenType}.");
        }

        public static void Accept(this JsonReader reader, JsonToken tokenType)
        {
            reader.AssertTokenType(tokenType);
            reader.Read();
        }

        /// <summary>
        /// Returns the name and advances to the property's value token; on "Min", for example, the
        /// reader ends on the value that follows.
        /// </summary>
        public static string ReadPropertyName(this JsonReader reader)
        {
            if (reader.TokenType != JsonToken.PropertyName)
                reader.ThrowSerializationException(
                    $"Unexpected JSON token {reader.TokenType}, expected property name.");
            var result = reader.Value.ToString();
            reader.Read();
            return result;
        }

        /// <summary>
        /// Deserializes the current value and then steps one token further, so repeated calls walk
        /// an array element by element, as RectConverter does.
        /// </summary>
        public static T ReadValue<T>(this JsonReader reader, JsonSerializer serializer)
        {
            var result = serializer.Deserialize<T>(reader);
            reader.Read();
            return result;
        }

        /// <summary>
        /// Starts on a PropertyName. A null value returns default(T) and leaves the reader on the
        /// Null token. Otherwise the value must be an object, and Deserialize leaves the reader on
        /// its EndObject.
        /// </summary>
        public static T ReadPropertyValue<T>(this JsonReader reader, JsonSerializer serializer)
        {
            reader.AssertTokenType(JsonToken.PropertyName);
            reader.Read();
            if (reader.TokenType == JsonToken.Null)
                return default(T);
            reader.AssertTokenType(JsonToken.StartObject);
            return serializer.Deserialize<T>(reader);
        }

        public static T ReadPropertyArrayValue<T>(this JsonReader reader, JsonSerializer serializer)
            where T : IEnumerable
        {
            reader.AssertTokenType(JsonToken.PropertyName);
            reader.Read();
            if (reader.TokenType == JsonToken.Null)
                return default;
            reader.AssertTokenType(JsonToken.StartArray);
            return serializer.Deserialize<T>(reader);
        }

        /// <summary>
        /// Calls objectReader once per element, and each element must be an object. objectReader
        /// receives the reader on the StartObject and must leave it on the matching EndObject. A
        /// null value yields null and [] yields an empty list; input that ends before EndArray
        /// fails the final check.
        /// </summary>
        public static IEnumerable<T> ReadPropertyArray<T>(this JsonReader reader, Func<JsonReader, T> objectReader)
        {
            reader.AssertTokenType(JsonToken.PropertyName);
            reader.Read();
            if (reader.TokenType == JsonToken.Null)
                return null;
            var result = new List<T>();
            reader.AssertTokenType(JsonToken.StartArray);
            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
            {
                reader.AssertTokenType(JsonToken.StartObject);
                result.Add(objectReader(reader));
                reader.AssertTokenType(JsonToken.EndObject);
            }

            reader.AssertTokenType(JsonToken.EndArray);
            return result;
        }

        /// <summary>
        /// Same contract as one ReadPropertyArray element: objectReader starts on StartObject and
        /// must stop on EndObject, which is checked afterwards. A null value gives default(T).
        /// </summary>
        public static T ReadPropertyObject<T>(this JsonReader reader, Func<JsonReader, T> objectReader)
        {
            reader.AssertTokenType(JsonToken.PropertyName);
            reader.Read();
            if (reader.TokenType == JsonToken.Null)
                return default(T);
            reader.AssertTokenType(JsonToken.StartObject);
            var result = objectReader(reader);
            reader.AssertTokenType(JsonToken.EndObject);
            return result;
        }

        /// <summary>
        /// One shared StringEnumConverter, so ReadEnum and WriteEnumProperty work with enum names.
        /// They bypass any JsonConverter attribute on the enum, such as the one on
        /// FieldCardinalityType.
        /// </summary>
        public static StringEnumConverter EnumConverter { get; } = new StringEnumConverter();

        public static T ReadEnum<T>(this JsonReader reader, JsonSerializer serializer)
            where T : Enum
        {
            var result = (T) EnumConverter.ReadJson(reader, typeof(T), null, serializer);
            reader.Read();
            return result;
        }

        public static void ThrowSerializationException(this JToken token, string message,
            Exception innerException = null)
        {
            // JToken implements IJsonLineInfo; when the token was loaded without line info, the
            // line and position are 0.
            IJsonLineInfo lineInfo = token;
            throw new JsonSerializationException(message,
                token.Path, lineInfo.LineNumber, lineInfo.LinePosition,
                innerException);
        }

        public static void AssertTokenType(this JToken token, JTokenType tokenType)
        {
            if (token.Type != tokenType)
                token.ThrowSerializationException(
                    $"Unexpected token type {token.Type}, expected {tokenType}");
        }

        /// <summary>
        /// Unlike JObject.GetValue, a missing property throws with the object's path instead of
        /// returning null.
        /// </summary>
        public static JToken GetRequiredValue(this JObject jobject, string propertyName)
        {
            // The one-argument TryGetValue compares names exactly, so "conceptid" doesn't match
            // "ConceptId". The return is reached only when the lookup succeeded.
            if (!jobject.TryGetValue(propertyName, out var result))
                ThrowMissingPropertyException(jobject, propertyName);
            return result;
        }

        public static void ThrowMissingPropertyException(this JObject jobject, string propertyName)
        {
            jobject.ThrowSerializationException($"No {propertyName} property is found");
        }

        /// <summary>
        /// The value goes through the serializer, so its type's own converters and the serializer
        /// settings apply, unlike in WriteEnumProperty.
        /// </summary>
        public static void WriteProperty(this JsonWriter writer, string propertyName, object value,
            JsonSerializer serializer)
        {
            writer.WritePropertyName(propertyName);
            serializer.Serialize(writer, value);
        }

        public static void WriteEnumProperty<T>(this JsonWriter writer, string propertyName, T value,
            JsonSerializer serializer)
            where T : Enum
        {
            writer.WritePropertyName(propertyName);
            EnumConverter.WriteJson(writer, value, serializer);
        }
    }
}
