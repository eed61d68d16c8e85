using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;

namespace Torlatix.Integration.Vantage.Shared.PublicApi.Models
{
    /// <summary>
    /// A skill field with its full name, such as "LineItems::Amount".
    /// </summary>
    public class FieldDefinition
    {
        public string FullName { get; set; }

        public FieldDto FieldModel { get; set; }
    }
}
