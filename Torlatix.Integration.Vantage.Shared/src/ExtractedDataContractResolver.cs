using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData;
using Torlatix.Integration.JsonExport.Contract.PublicExtractedData.JSON;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    /// <summary>
    /// Default contracts for the export's own classes, while ExtractedData and DocumentDefinition
    /// are read and written by the JSON export contract's converters.
    /// </summary>
    public class ExtractedDataContractResolver : DefaultContractResolver
    {
        protected override JsonConverter ResolveContractConverter(Type objectType)
        {
            if (objectType == typeof(ExtractedData))
                return new ExtractedDataConverter();
            if (objectType == typeof(DocumentDefinition))
                return new DocumentDefinitionConverter();
            return base.ResolveContractConverter(objectType);
        }
    }
}
