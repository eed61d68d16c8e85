/*
 * Translates FieldCardinalityType to and from a JSON object holding the Min and Max counts of a
 * FieldCardinality struct, where a Max of FieldCardinality.Any (-1) means unbounded. The enum's
 * JsonConverter attribute makes Json.NET route reads and writes of it through these two methods.
 * Both methods use the same four Min/Max pairs, so values round-trip.
 */
using System;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON.Models;
using CodeJam;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON
{
    /// <summary>
    ///   Converts cardinality into and from JSON.
    /// </summary>
    public class FieldCardinalityConverter : JsonConverter<FieldCardinalityType>
    {
        /// <inheritdoc />
        public override FieldCardinalityType ReadJson(JsonReader reader, Type objectType,
            FieldCardinalityType existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // The struct is read with the caller's serializer, so its property names follow that
            // serializer's settings. For example, Min 1 and Max -1 map to RequiredRepeatable.
            var cardinality = serializer.Deserialize<FieldCardinality>(reader);
            // This stays null when no branch matches, as with 0..0 or 2..5. The check below then
            // turns that into an exception carrying path and line info.
            FieldCardinalityType? cardinalityType = null;
            if (cardinality.Min == 0 && cardinality.Max == 1)
                cardinalityType = FieldCardinalityType.Single;
            else if (cardinality.Min == 0 && cardinality.Max == FieldCardinality.Any)
                cardinalityType = FieldCardinalityType.Repeatable;
            else if (cardinality.Min == 1 && cardinality.Max == 1)
                cardinalityType = FieldCardinalityType.RequiredSingle;
            else if (cardinality.Min == 1 && cardinality.Max == FieldCardinality.Any)
                cardinalityType = FieldCardinalityType.RequiredRepeatable;
            if (!cardinalityType.HasValue)
                reader.ThrowSerializationException($"Unsupported cardinality {cardinality.Min}..{cardinality.Max}");
            // This line is reached only when a branch matched, because ThrowSerializationException
            // always throws.
            return cardinalityType.Value;
        }

        /// <inheritdoc />
        public override void WriteJson(JsonWriter writer, FieldCardinalityType fieldCardinality,
            JsonSerializer serializer)
        {
            // The default struct starts at Min 0 and Max 0, and each case below overwrites both.
            FieldCardinality cardinality = default;
            switch (fieldCardinality)
            {
                case FieldCardinalityType.Single:
                    cardinality.Min = 0;
                    cardinality.Max = 1;
                    break;
                case FieldCardinalityType.Repeatable:
                    cardinality.Min = 0;
                    cardinality.Max = FieldCardinality.Any;
                    break;
                case FieldCardinalityType.RequiredSingle:
                    cardinality.Min = 1;
                    cardinality.Max = 1;
                    break;
                case FieldCardinalityType.RequiredRepeatable:
                    cardinality.Min = 1;
                    cardinality.Max = FieldCardinality.Any;
                    break;
                default:
                    // This fires for a numeric value outside the four members, such as
                    // (FieldCardinalityType)7, through CodeJam's bug assertion.
                    Code.BugIf(true, $"Unknown cardinality {fieldCardinality}");
                    break;
            }

            serializer.Serialize(writer, cardinality);
        }
    }
}
