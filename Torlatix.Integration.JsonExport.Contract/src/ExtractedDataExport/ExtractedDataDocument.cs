/*
 * Describes one exported document: a required Guid plus optional extracted data, pages,
 * classification, rule errors and registration parameters. Instances sit in
 * ExtractedDataTransaction.Documents.
 */
using System;
using System.Collections.Generic;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Torlatix.Integration.JsonExport.Contract.ExtractedDataExport
{
    public class ExtractedDataDocument
    {
        /// <summary>
        /// Only Id is required. A missing list or object is never set, so it reads as null rather
        /// than empty, and readers must check before iterating.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public Guid Id { get; set; }
        
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public ExtractedData ExtractedData { get; set; }
        
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public IReadOnlyList<Page> Pages { get; set; }
        
        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public Classification ClassificationResult { get; set; }

        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public IReadOnlyList<ExportedRuleError> RuleErrors { get; set; }

        [JsonProperty]
        [UsedImplicitly(ImplicitUseKindFlags.Access)]
        public Dictionary<string, string> RegistrationParameters { get; set; }
    }
}
