/*
 * Names one source file of a transaction by an Id and a Name, both of which Json.NET requires
 * present and non-null.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    public class FileModel
    {
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string Id { get; set; }

        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string Name { get; set; }
    }
}
