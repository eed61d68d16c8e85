using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.PublicExtractedData
{
    /// <summary>
    ///   Represents field cardinality.
    /// </summary>
    [JsonConverter(typeof(FieldCardinalityConverter))]
    public enum FieldCardinalityType
    {
        /// <summary>
        ///   Field could be absent or one. Doesn't support arrays.
        /// </summary>
        Single,
        
        /// <summary>
        ///   Field could be absent, one or many time.
        /// </summary>
        Repeatable,

        /// <summary>
        ///   Field could be obtained only once.
        /// </summary>
        RequiredSingle,
        
        /// <summary>
        ///   Field could be obtained one or many time.
        /// </summary>
        RequiredRepeatable,
    }
}
