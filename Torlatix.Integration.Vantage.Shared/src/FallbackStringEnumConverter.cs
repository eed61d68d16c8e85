/*
 * A StringEnumConverter that maps JSON the base converter rejects to the enum's Unknown member
 * when the enum defines one; otherwise the original exception is rethrown. Nullable enums use
 * their underlying type.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    public class FallbackStringEnumConverter : Newtonsoft.Json.Converters.StringEnumConverter
    {
        private const string Unknown = nameof(Unknown);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A nullable enum falls back to its underlying enum's Unknown.
            var enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            try
            {
                // Any JsonSerializationException from the base converter triggers the fallback,
                // not only unrecognized names.
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (JsonSerializationException) when (Enum.GetNames(enumType).Contains(Unknown))
            {
                return Enum.Parse(enumType, Unknown);
            }
        }
    }
}
