/*
 * Wraps a single Classification under ClassificationResult, which Json.NET requires present and
 * non-null, unlike the same-named property on ExtractedDataDocument.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    public class ClassificationModel
    {
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public Classification ClassificationResult { get; set; }
    }
}
