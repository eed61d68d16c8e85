/*
 * Downloads the JSON result file of a transaction's first document through the generated download
 * call and deserializes it into an ExtractedDataExportResult, returning null when no such file
 * exists.
 */
namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    using System = global::System;
    using System.IO;
    using System.Linq;
    using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
    using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;

    /// <summary>
    /// Torlatix.Integration.Vantage.Shared.PublicApi.v1
    /// </summary>
    public partial class Client
	{
		public async System.Threading.Tasks.Task<ExtractedDataExportResult> PublicApi_GetTransactionResultFromFileAsync(TransactionDto transaction, System.Threading.CancellationToken cancellation = default(System.Threading.CancellationToken))
        {
            if (transaction == null)
            {
                throw new System.ArgumentNullException("transaction");
            }

            // Only the first document is looked at, and within it only the first result file typed
            // Json. A null document list, an empty list or a missing result file list all give
            // null here, and the method then returns null without calling the API.
            ResultFileDto resultFile = transaction.Documents?.FirstOrDefault()?.ResultFiles?.FirstOrDefault(x => x.Type == ResultFileType.Json);
            if (resultFile != null)
            {
                using (FileResponse response = await this.ApiPublicapiV1TransactionsFilesDownloadAsync(transaction.Id, resultFile.FileId, cancellation).ConfigureAwait(false))
                using (StreamReader reader = new StreamReader(response.Stream))
                {
                    string data = await reader.ReadToEndAsync().ConfigureAwait(false);
                    // The custom contract resolver controls how Newtonsoft maps the JSON members
                    // onto the export contract types.
                    var settings = new Newtonsoft.Json.JsonSerializerSettings()
                    {
                        ContractResolver = new ExtractedDataContractResolver()
                    };
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<ExtractedDataExportResult>(data, settings);
                }
            }

            return null;
        }

    }
}
