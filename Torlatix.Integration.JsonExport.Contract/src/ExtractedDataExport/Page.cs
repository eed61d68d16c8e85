/*
 * Describes one exported page: a required Id, an optional source file reference and an index
 * within that source image.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    public class Page
    {
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string Id { get; set; }
        
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string SourceFile { get; set; }
        
        /// <summary>
        /// An absent index reads as 0, the same as an explicit 0.
        /// </summary>
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public int SourceImagePageIndex { get; set; }
    }
}
