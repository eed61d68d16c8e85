using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;

namespace Torlatix.Integration.Vantage.Shared.PublicApi.Models
{
    /// <summary>
    /// The value of one extracted field as ExtractionDataConverter reads it.
    /// </summary>
    public class FieldValue
    {
        public string Value { get; set; }

        public string RawValue { get; set; }

        public bool BooleanValue { get; set; }

        public string EnumValue { get; set; }

        public FieldType Type { get; set; }
    }
}
