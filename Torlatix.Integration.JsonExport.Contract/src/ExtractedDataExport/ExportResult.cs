/*
 * Base of the export payloads: every derived result inherits a Version string, which Json.NET
 * requires present and non-null.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    /// <summary>
    ///   Represents export result
    /// </summary>
    public abstract class ExportResult
    {
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string Version { get; set; }
    }
}
