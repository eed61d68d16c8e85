using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    /// <summary>
    /// A business rule that failed on a document, with the message it gave.
    /// </summary>
    public class ExportedRuleError
    {
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string RuleName { get; set; }

        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string Message { get; set; }
    }
}
