/*
 * Holds one classification outcome for export: the chosen class with its display name and
 * confidence flag, plus per-class confidence entries.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    public class Classification
    {
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public bool IsResultClassConfident { get; set; }
        
        /// <summary>
        /// Required.Always makes Json.NET reject input where ResultClass is absent or null. The
        /// other properties may be omitted and keep their defaults.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string ResultClass { get; set; }
        
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string ResultClassName { get; set; }
        
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public IReadOnlyList<ClassificationConfidence> ClassConfidences { get; set; }
    }
}
