/*
 * Top of the exported data tree. A transaction has a required Guid, an optional skill id and name,
 * its documents, source files, registration parameters and a creation time. Each document in turn
 * carries its own pages and classification.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    public class ExtractedDataTransaction
    {
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public Guid Id { get; set; }

        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string SkillId { get; set; }

        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public string SkillName { get; set; }
        
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public IReadOnlyList<ExtractedDataDocument> Documents { get; set; }
        
        /// <summary>
        /// This property is not required and is a value type. When absent it stays
        /// default(DateTimeOffset), the minimum value at zero offset, rather than null.
        /// </summary>
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public DateTimeOffset CreationTime { get; set; }

        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public IReadOnlyList<FileModel> SourceFiles { get; set; }

        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public Dictionary<string, string> RegistrationParameters { get; set; }
    }
}
