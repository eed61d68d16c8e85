/*
 * Concrete export root: it adds a required Transaction to the inherited Version, so a valid
 * payload has both at top level.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    public class ExtractedDataExportResult : ExportResult
    {
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public ExtractedDataTransaction Transaction { get; set; }
    }
}
