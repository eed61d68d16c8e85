/*
 * One entry of a per-class confidence list: the class key, an optional display name and an integer
 * score. Json.NET requires Class and Confidence to be present when reading.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    public class ClassificationConfidence
    {
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string Class { get; set; }
        
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string ClassName { get; set; }
        
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public int Confidence { get; set; }
    }
}
