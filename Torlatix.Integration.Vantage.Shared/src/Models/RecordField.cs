using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;

namespace Torlatix.Integration.Vantage.Shared.PublicApi.Models
{
    /// <summary>
    /// One extracted value of a skill field, ready for an output record.
    /// </summary>
    public class RecordField
    {
        public string FullName { get; set; }

        public FieldValue Value { get; set; }

        public TextFormat TextFormat { get; set; }
    }
}
