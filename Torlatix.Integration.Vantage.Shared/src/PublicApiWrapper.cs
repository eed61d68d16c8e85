/*
 * Drives a document through the remote processing service. A transaction is created for a skill,
 * the file is uploaded and processing is started, and then the transaction state is polled until
 * it finishes, fails or times out. After that the JSON result file is downloaded and deserialized,
 * and the transaction is deleted. Every remote call goes through one Client built from the
 * settings, and all wrapper instances hand that client the same static token store. DoProcess
 * chains these steps, while the other public methods expose the single calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torlatix.Integration.JsonExport.Contract.ExtractedDataExport;
using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;
using Torlatix.Integration.Vantage.Shared.PublicApi.Models;
using Newtonsoft.Json;
using ResultFileType = Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ResultFileType;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    public class PublicApiWrapper : IDisposable
    {
        /// <summary>
        /// This field is static, so tokens stored through one wrapper's client are visible to the
        /// clients of every other wrapper in the process.
        /// </summary>
        private static readonly ITokenStore<string> TokenStore = new InMemoryTokenStore<string>();
        private readonly Client _client;

        private PublicApiWrapper(PublicApiSettings settings)
        {
            _client = new Client(settings, TokenStore);
        }

        /// <summary>
        /// Builds settings with an all-null proxy, fixed client credentials and empty scopes; only
        /// the base URL, user credentials, tenant and SSL flag come from the caller.
        /// </summary>
        public PublicApiWrapper(string baseUrl, string userName, string password, string tenant, bool ignoreSslErrors)
            : this(
                new PublicApiSettings(baseUrl, new ProxySettings(null, null, null, null),
                    new AuthenticationSettings(
                        userName,
                        password,
                        clientId: "<client-id>",
                        clientSecret: "<client-secret>",
                        scopes: "",
                        tenant: tenant),
                    ignoreSslErrors))
        {
        }


        /// <summary>
        /// Works like the constructor above, except that the caller supplies the proxy address and
        /// credentials.
        /// </summary>
        public PublicApiWrapper(string baseUrl, string userName, string password, string tenant, bool ignoreSslErrors,
            string proxyUrl, string proxyUser, string proxyPassword, string domain)
            : this(
                new PublicApiSettings(
                    baseUrl, new ProxySettings(proxyUrl, proxyUser, proxyPassword, domain),
                    new AuthenticationSettings(
                        userName,
                        password,
                        clientId: "<client-id>",
                        clientSecret: "<client-secret>",
                        scopes: "",
                        tenant: tenant),
                    ignoreSslErrors))
        {
        }

        public async Task<ICollection<SkillListItemDto>> SkillsGetAsync()
        {
            return await _client.CallAsync(api => api.ApiPublicapiV1SkillsGetAsync());
        }

        /// <summary>
        /// The create call returns the transaction id that both the upload and the start calls
        /// need, so the three calls run in that order. Registration parameters go with the create
        /// call and the file list with the upload, and an empty metadata object is sent when no
        /// file list is given. The pair's key is the uploaded file name and its value is the
        /// content.
        /// </summary>
        public async Task<Guid> SendDocumentAsync
        (string skillId,
            KeyValuePair<string, byte[]> file,
            TransactionLaunchMetadataDto transactionRegistrationParameters = null)
        {
            // The stream wraps the byte array and stays open until the start call has completed.
            using (Stream stream = new MemoryStream(file.Value))
            {
                var transaction = await _client.CallAsync(api => api.ApiPublicapiV1TransactionsPostAsync(
                    new TransactionCreateRequest
                    {
                        SkillId = skillId,
                        RegistrationParameters = transactionRegistrationParameters?.RegistrationParameters
                    }));

                var fileRegistrationParameters = 
                    transactionRegistrationParameters?.Files != null 
                    ? new TransactionMetadataDto { Files = transactionRegistrationParameters.Files } 
                    : new TransactionMetadataDto(); 
                
                await _client.CallAsync(api => api.ApiPublicapiV1TransactionsFilesAsync(transaction.TransactionId,
                    fileRegistrationParameters,
                    new[]
                    {
                        new FileParameter(stream, file.Key)
                    }));

                await _client.CallAsync(api => api.ApiPublicapiV1TransactionsStartAsync(transaction.TransactionId));

                return transaction.TransactionId;
            }
        }

        public Task<TransactionDto> GetDocumentStateAsync(Guid transactionId)
        {
            return _client.CallAsync(api => api.ApiPublicapiV1TransactionsGetAsync(transactionId));
        }

        public Task<SkillDto> SkillGetAsync(string skillId)
        {
            return _client.CallAsync(api => api.ApiPublicapiV1SkillsGetAsync(skillId));
        }

        public Task<FileResponse> DownloadFileAsync(Guid transactionId, string fileId)
        {
            return _client.CallAsync(api => api.ApiPublicapiV1TransactionsFilesDownloadAsync(transactionId, fileId));
        }

        public Task DeleteTransactionAsync(Guid transactionId)
        {
            return _client.CallAsync(api => api.ApiPublicapiV1TransactionsDeleteAsync(transactionId));
        }

        /// <summary>
        /// Returns null when the finished transaction has no document, or when its first document
        /// has no JSON result file. Failures and timeouts during polling surface as
        /// ApiWrapperException.
        /// </summary>
        public async Task<ExtractedDataExportResult> DoProcess(string skillId, string filePath,
            double maxProcessingTimeout,
            double requestInterval)
        {
            var transactionId = await SendDocumentAsync(skillId,
                    new KeyValuePair<string, byte[]>(Path.GetFileName(filePath), File.ReadAllBytes(filePath)))
                .Caf();
            var dto = await WaitForCompletionOrTimeout(transactionId, maxProcessingTimeout, requestInterval).Caf();

            // Only the first document and its first result file of JSON type are considered.
            var resultFileId = dto.Documents?.FirstOrDefault()?
                .ResultFiles?.FirstOrDefault(file => file.Type == ResultFileType.Json)?.FileId;
            if (resultFileId == null)
            {
                return null;
            }
            
            var responseFile = await DownloadFileAsync(transactionId, resultFileId).Caf();
            using (var streamReader = new StreamReader(responseFile.Stream))
            {
                var result = streamReader.ReadToEnd();
                // The transaction is deleted after the response has been read in full but before
                // it is deserialized, so it is deleted even if parsing fails.
                await _client.CallAsync(api => api.ApiPublicapiV1TransactionsDeleteAsync(transactionId));
                return JsonConvert.DeserializeObject<ExtractedDataExportResult>(result);
            }
        }

        
        /// <summary>
        /// Waits one interval before each status request, so the first check happens after
        /// requestInterval seconds; a 60 s timeout with a 5 s interval gives about twelve checks.
        /// Polling stops on Processed or Failed, or once the deadline has passed. A transaction
        /// that is still processing and offers a manual review link aborts at once with an
        /// exception.
        /// </summary>
        private async Task<TransactionDto> WaitForCompletionOrTimeout(Guid transactionId, double maxProcessingTimeout,
            double requestInterval)
        {
            var timeout = TimeSpan.FromSeconds(maxProcessingTimeout);
            var deadline = DateTime.Now + timeout;
            TransactionDto documentResult;
            do
            {
                await Task.Delay(TimeSpan.FromSeconds(requestInterval)).ConfigureAwait(false);
                documentResult = await GetDocumentStateAsync(transactionId).Caf();
                if (documentResult.Status == TransactionStatus.Processing && documentResult.ManualReviewLink != null)
                {
                    throw new ApiWrapperException(
                        string.Format(Resource.ManualReviewException, transactionId, documentResult.ManualReviewLink));
                }
            } while (DateTime.Now < deadline && documentResult.Status != TransactionStatus.Processed
                                             && documentResult.Status != TransactionStatus.Failed);

            // The deadline is checked before the status, so a loop that ended after the deadline
            // is reported as a timeout whatever its last status was.
            if (DateTime.Now > deadline)
            {
                throw new ApiWrapperException(string.Format(Resource.TimeoutException, timeout, transactionId));
            }

            // A failed transaction is deleted before the exception is thrown, and the message
            // reports the service's error and whether the delete succeeded.
            if (documentResult.Status == TransactionStatus.Failed)
            {
                var deleteMessage = await DeleteTransactionInternal(transactionId).Caf();
                throw new ApiWrapperException(string.Format(Resource.TransactionFailedException,
                    documentResult.Error,
                    transactionId,
                    deleteMessage));
            }

            return documentResult;
        }

        /// <summary>
        /// The delete itself never throws here: any exception is turned into a message that can be
        /// embedded in the failure report.
        /// </summary>
        private async Task<string> DeleteTransactionInternal(Guid transactionId)
        {
            try
            {
                await _client.CallAsync(api => api.ApiPublicapiV1TransactionsDeleteAsync(transactionId)).Caf();
            }
            catch (Exception ex)
            {
                return string.Format(Resource.TransactionDeletedWithError, transactionId, ex.Message);
            }

            return string.Format(Resource.TransactionDeletedSuccessfully, transactionId);
        }

        #region IDisposable Support

        public void Dispose()
        {
            _client?.Dispose();
        }

        #endregion
    }
}
