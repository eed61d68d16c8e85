/*
 * Wraps a set of HTTP endpoints under one public API path: transactions, the documents and source
 * files inside a transaction, result-file downloads, and skills. Every asynchronous method follows
 * the same path. It builds a URL from BaseUrl plus escaped route or query values, fills an
 * HttpRequestMessage and hands it to PrepareRequest. It then sends the request through the shared
 * _httpClient, gathers the response headers, hands the response to ProcessResponse, and maps the
 * status code to a return value or an ApiException. The two download methods give the still-open
 * response to a FileResponse, so their callers own its disposal.
 */
using global::System.Collections.Generic;
using global::Newtonsoft.Json;
using global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    using System = global::System;

    public partial class Client : System.IDisposable
    {
        /// <summary>
        /// Convenience overload that forwards to the cancellable version, so the delete it starts
        /// cannot be cancelled by the caller once it is under way.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task ApiPublicapiV1TransactionsDocumentsDeleteAsync(System.Guid transactionId, System.Guid documentId)
        {
            // CancellationToken.None never signals, so SendAsync and any error-body read in the
            // full overload run until the server answers, the connection fails or the HttpClient's
            // own timeout ends them.
            return ApiPublicapiV1TransactionsDocumentsDeleteAsync(transactionId, documentId, global::System.Threading.CancellationToken.None);
        }

        /// <summary>Deletes the specific document. </summary>
        /// <param name="transactionId">Transaction identifier</param>
        /// <param name="documentId">Document identifier</param>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task ApiPublicapiV1TransactionsDocumentsDeleteAsync(System.Guid transactionId, System.Guid documentId, global::System.Threading.CancellationToken cancellationToken)
        {
            // The URL is assembled in a StringBuilder so the route template can be appended first
            // and its placeholders replaced in place afterwards, with no intermediate strings for
            // each step.
            var url_ = new System.Text.StringBuilder();
            // TrimEnd removes every trailing slash from BaseUrl, so a base ending in "/" or "//"
            // still joins the path, which starts with "/", through exactly one slash. A null
            // BaseUrl leaves only the path, and the resulting URL is relative.
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions/{transactionId}/documents/{documentId}");
            // StringBuilder.Replace swaps every occurrence of the placeholder. EscapeDataString
            // percent-encodes the converted value, so a reserved character in it cannot split the
            // path into extra segments or start a query.
            url_.Replace("{transactionId}", System.Uri.EscapeDataString(ConvertToString(transactionId, System.Globalization.CultureInfo.InvariantCulture)));
            // The order of the two replacements does not matter: the placeholders have different
            // names, and EscapeDataString encodes braces, so an inserted value can never look like
            // the second placeholder.
            url_.Replace("{documentId}", System.Uri.EscapeDataString(ConvertToString(documentId, System.Globalization.CultureInfo.InvariantCulture)));

            // client_ is the shared _httpClient held by this instance. Sending on it rather than
            // on a new client means its connection pool, BaseAddress and default request headers
            // all apply to this call.
            var client_ = _httpClient;
            // The flag starts false and this method never sets it, so the finally block at the end
            // leaves the shared client open for later calls from this and the other methods.
            var disposeClient_ = false;
            try
            {
                // The using block disposes the request message, and with it any content attached
                // to it, once the response has been handled or an exception leaves the block.
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The DELETE is sent without a body and without an Accept header. The outcome
                    // is carried by the status code, plus a ProblemDetails body on the handled
                    // error codes.
                    request_.Method = new global::System.Net.Http.HttpMethod("DELETE");

                    // url__ is kept as a separate string because PrepareRequest receives the URL
                    // text alongside the request and the client.
                    var url__ = url_.ToString();
                    // RelativeOrAbsolute lets the same code work whether or not BaseUrl is set. An
                    // absolute URL is sent as is, while a relative one is resolved by HttpClient
                    // against its BaseAddress.
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    // PrepareRequest runs after the method, headers and URI are set and before the
                    // send, so anything it changes on the request is what goes over the wire.
                    PrepareRequest(client_, request_, url__);

                    // With ResponseHeadersRead, SendAsync completes once the status line and
                    // headers arrive and leaves the body unread on the connection. That is why the
                    // response is disposed in the finally block below even on paths that never
                    // touch the body.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    // disposeResponse_ tells the finally block whether this method still owns the
                    // response. Here it stays true on every path, so the response is released
                    // before the method returns or throws.
                    var disposeResponse_ = true;
                    try
                    {
                        // Response headers are copied into a dictionary keyed by header name, with
                        // each value being the sequence of that header's values. The dictionary
                        // goes into every ApiException this method throws, so callers can inspect
                        // headers after a failure.
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            // Content headers such as Content-Type and Content-Length live in a
                            // separate collection, so they are merged in. The indexer assignment
                            // means a name present in both sets ends up with the content header's
                            // values instead of throwing on the duplicate key.
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        // ProcessResponse sees the raw response before the status is examined and
                        // before any body is read, so it runs for successes and failures alike.
                        ProcessResponse(client_, response_);

                        // The enum is cast to int so codes with no named HttpStatusCode member can
                        // still be compared here and printed in the error message.
                        var status_ = (int)response_.StatusCode;
                        // Only 200 counts as success. A 204 No Content, for example, matches none
                        // of the branches and reaches the final else, which throws an ApiException
                        // reporting 204.
                        if (status_ == 200)
                        {
                            // Nothing is read on success. Any body the server sent is released
                            // unread when the response is disposed in the finally block.
                            return;
                        }
                        else
                        if (status_ == 400)
                        {
                            // For 400 the body is parsed as ProblemDetails through
                            // ReadObjectResponseAsync. The merged headers and the cancellation
                            // token are passed along with the response.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            // When ReadObjectResponseAsync yields no object, a plain ApiException
                            // is thrown carrying the raw Text instead of a typed one. A caller
                            // that catches only ApiException<ProblemDetails> will therefore not
                            // see this case.
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            // The typed ApiException carries the parsed ProblemDetails as well as
                            // the status, raw text and headers. Every error branch throws rather
                            // than returns, so each leaves through both finally blocks.
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            // 403 follows the same read-then-throw pattern as 400. Only the
                            // message text given to the exception differs.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            // A 404 here is reported with the transaction-not-found message. Any
                            // detail the server sent about which resource was absent is in the
                            // parsed ProblemDetails.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            // Any status without its own branch lands here. The whole body, if
                            // there is content, is read as text without the cancellation token and
                            // put into the exception. A 500, for example, yields "The HTTP status
                            // code of the response was not expected (500)."
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        // Runs on every exit from the inner try, whether by return or throw, and
                        // releases the connection that ResponseHeadersRead left holding the body.
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                // With the flag false, this block does not dispose the shared _httpClient, which
                // stays usable by the other methods of the class after this call.
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Convenience overload without a token. The multipart upload it starts runs to completion
        /// or failure without any way for the caller to cancel it.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task ApiPublicapiV1TransactionsDocumentsSourceFilesAsync(System.Guid transactionId, System.Guid documentId, Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentMetadataDto model, System.Collections.Generic.IEnumerable<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileParameter> files)
        {
            return ApiPublicapiV1TransactionsDocumentsSourceFilesAsync(transactionId, documentId, model, files, global::System.Threading.CancellationToken.None);
        }

        /// <summary>Adds specified files to the document. </summary>
        /// <param name="transactionId">Transaction identifier</param>
        /// <param name="documentId">Document identifier</param>
        /// <param name="model">Model</param>
        /// <param name="files">Document files</param>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task ApiPublicapiV1TransactionsDocumentsSourceFilesAsync(System.Guid transactionId, System.Guid documentId, Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentMetadataDto model, System.Collections.Generic.IEnumerable<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileParameter> files, global::System.Threading.CancellationToken cancellationToken)
        {
            // Builds the sourceFiles route for one document within one transaction, starting from
            // the trimmed BaseUrl.
            var url_ = new System.Text.StringBuilder();
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions/{transactionId}/documents/{documentId}/sourceFiles");
            // Both Guid route values pass through ConvertToString with the invariant culture and
            // then through EscapeDataString before replacing their placeholders.
            url_.Replace("{transactionId}", System.Uri.EscapeDataString(ConvertToString(transactionId, System.Globalization.CultureInfo.InvariantCulture)));
            url_.Replace("{documentId}", System.Uri.EscapeDataString(ConvertToString(documentId, System.Globalization.CultureInfo.InvariantCulture)));

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                // The request is created before the argument checks below. A null model or files
                // therefore throws from inside the using block, and the request is disposed before
                // any network traffic.
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // A fresh Guid string serves as the multipart boundary. In its default format
                    // it contains only hex digits and hyphens, which are legal in a boundary
                    // without quoting.
                    var boundary_ = System.Guid.NewGuid().ToString();
                    // MultipartFormDataContent is built with that boundary, so the part separators
                    // it writes into the body match the boundary named in the header set just
                    // below.
                    var content_ = new global::System.Net.Http.MultipartFormDataContent(boundary_);
                    // The Content-Type header written by the constructor is removed because the
                    // constructor quotes the boundary value. The replacement names the same
                    // boundary without quotes.
                    content_.Headers.Remove("Content-Type");
                    // TryAddWithoutValidation stores the text exactly as given, without parsing,
                    // so the header reads multipart/form-data; boundary= followed by the bare
                    // Guid.
                    content_.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary_);
                    // model is checked before any part is added, so the ArgumentNullException
                    // leaves no partial body attached to the request.
                    if (model == null)
                        throw new System.ArgumentNullException("model");
                    // The metadata is serialized to JSON with the serializer settings from
                    // _settings. No content type is set on this part, so StringContent gives it
                    // its default text/plain with UTF-8.
                    var model_content_ = new global::System.Net.Http.StringContent(JsonConvert.SerializeObject(model, _settings.Value));

                    // The JSON is added as a form field named "Model" with no file name, so it
                    // travels as a plain form value rather than as an uploaded file.
                    content_.Add(model_content_, "Model");

                    // files is checked after the Model part is added. A null sequence throws here,
                    // while an empty one produces a body containing only the Model part.
                    if (files == null)
                        throw new System.ArgumentNullException("files");
                    // The sequence is enumerated once, here, so a lazily built sequence is
                    // evaluated at this point. Each FileParameter it yields becomes one part.
                    foreach (var item_ in files) {
                        // StreamContent reads item_.Data from its current position when the
                        // request is sent, so each stream must be positioned at its data and stay
                        // open until the send. Disposing the request at the end of the using block
                        // disposes these parts and their streams too.
                        var filesContent_ = new global::System.Net.Http.StreamContent(item_.Data);
                        // A null or empty ContentType leaves the part without its own Content-Type
                        // header. Any other value must parse as a media type, or Parse throws a
                        // FormatException before anything is sent.
                        if (!string.IsNullOrEmpty(item_.ContentType))
                            filesContent_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse(item_.ContentType);

                        // Every file part uses the field name "Files", so the server receives one
                        // repeated field. When FileName is null, the file name falls back to
                        // "Files", so two unnamed uploads both arrive under that name.
                        content_.Add(
                            filesContent_,
                            "Files",
                            item_.FileName ?? "Files");
                    }

                    // The multipart body is attached only after all parts have been added. It is
                    // then serialized, file streams included, during SendAsync.
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    // The body, including every file stream, is written to the connection inside
                    // this SendAsync. A large upload therefore spends its time here, and
                    // cancellationToken can stop it midway.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        // The headers dictionary is built before ProcessResponse and the status
                        // check, so the same snapshot goes into whichever exception the status
                        // leads to.
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        // A 200 ends the upload without reading the response body. Every other
                        // status falls through to the error branches below.
                        if (status_ == 200)
                        {
                            return;
                        }
                        else
                        if (status_ == 400)
                        {
                            // The 400 message covers both a bad required parameter and a file over
                            // the size limit. Because the message is the same for both, any
                            // distinction has to come from the parsed ProblemDetails.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Invalid required parameter or max file size exceeded", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            // On this route a 403 is worded as the transaction belonging to
                            // another tenant rather than as a bare forbidden.
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction belongs to another tenant", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 409)
                        {
                            // A 409 here is mapped to the maximum number of files being exceeded,
                            // and like the other handled errors it carries the parsed
                            // ProblemDetails.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Max files count exceeded", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            // The fallback reads the body with ReadAsStringAsync, which does not
                            // take cancellationToken. The text is kept raw because no model is
                            // defined for unexpected codes.
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        // The response is disposed here whether the upload succeeded or threw,
                        // since no branch in this method hands it on.
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Convenience overload without a token. The returned FileResponse still holds the open
        /// response, so the caller must dispose it.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileResponse> ApiPublicapiV1TransactionsDocumentsSourceFilesDownloadAsync(System.Guid transactionId, System.Guid documentId, string fileId)
        {
            return ApiPublicapiV1TransactionsDocumentsSourceFilesDownloadAsync(transactionId, documentId, fileId, global::System.Threading.CancellationToken.None);
        }

        /// <summary>Download source document. </summary>
        /// <param name="transactionId">Transaction identifier</param>
        /// <param name="documentId">Document identifier</param>
        /// <returns>Document file</returns>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileResponse> ApiPublicapiV1TransactionsDocumentsSourceFilesDownloadAsync(System.Guid transactionId, System.Guid documentId, string fileId, global::System.Threading.CancellationToken cancellationToken)
        {
            // fileId is a string and is checked first, before any URL work. The two Guid
            // parameters are value types and cannot be null.
            if (fileId == null)
                throw new System.ArgumentNullException("fileId");

            var url_ = new System.Text.StringBuilder();
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions/{transactionId}/documents/{documentId}/sourceFiles/{fileId}/download");
            url_.Replace("{transactionId}", System.Uri.EscapeDataString(ConvertToString(transactionId, System.Globalization.CultureInfo.InvariantCulture)));
            url_.Replace("{documentId}", System.Uri.EscapeDataString(ConvertToString(documentId, System.Globalization.CultureInfo.InvariantCulture)));
            // fileId is escaped as a single segment, so a value such as "a/b" becomes "a%2Fb" and
            // cannot add a level to the route.
            url_.Replace("{fileId}", System.Uri.EscapeDataString(ConvertToString(fileId, System.Globalization.CultureInfo.InvariantCulture)));

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    // The Accept header asks for raw bytes. It is set before PrepareRequest runs,
                    // so that hook can still change or add to it.
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/octet-stream"));

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    // Under ResponseHeadersRead the file body is not buffered in memory. SendAsync
                    // returns once headers arrive, and the stream obtained below reads straight
                    // from the connection.
                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        // Both 200 and 206 Partial Content count as success. A partial response is
                        // returned the same way as a full one, with its status kept in the
                        // FileResponse so the caller can tell them apart.
                        if (status_ == 200 || status_ == 206)
                        {
                            // When the response has no content object, Stream.Null is used, so the
                            // caller reads zero bytes instead of having to handle a null stream.
                            var responseStream_ = response_.Content == null ? System.IO.Stream.Null : await response_.Content.ReadAsStreamAsync().ConfigureAwait(false);
                            // Clearing both flags hands the response to the FileResponse before
                            // the finally blocks run. From here on the caller owns the stream and
                            // the connection behind it until it disposes the FileResponse.
                            var fileResponse_ = new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileResponse(status_, headers_, responseStream_, null, response_); disposeClient_ = false; disposeResponse_ = false; // response is disposed by FileResponse
                            // Returning still passes through both finally blocks. They now see
                            // false flags and leave the response open for the caller.
                            return fileResponse_;
                        }
                        else
                        if (status_ == 403)
                        {
                            // Error statuses are parsed as ProblemDetails even though the request
                            // asked for octet-stream. Whatever the server sends for a 403 or 404
                            // is read through ReadObjectResponseAsync.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction belongs to another tenant", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            // Codes with no branch on this endpoint, including 400, end here with
                            // the raw body text and the status in the exception message.
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Convenience overload that creates a transaction with no cancellation token.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.NewTransactionResult> ApiPublicapiV1TransactionsPostAsync(Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionCreateRequest body)
        {
            return ApiPublicapiV1TransactionsPostAsync(body, global::System.Threading.CancellationToken.None);
        }

        /// <summary>Creates a new transaction. </summary>
        /// <param name="body">Transaction parameters</param>
        /// <returns>Success</returns>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.NewTransactionResult> ApiPublicapiV1TransactionsPostAsync(Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionCreateRequest body, global::System.Threading.CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            // This route has no placeholders, so nothing is replaced. The URL is the trimmed base
            // plus the fixed path.
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions");

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The request object is serialized with the settings from _settings.
                    // JsonConvert turns a null body into the JSON literal null, which is sent as
                    // the request content.
                    var content_ = new global::System.Net.Http.StringContent(JsonConvert.SerializeObject(body, _settings.Value));
                    // The content type is set to application/json-patch+json, which replaces
                    // StringContent's default text/plain.
                    content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json-patch+json");
                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    // Accept asks for text/plain, yet a 200 body is still handed to
                    // ReadObjectResponseAsync and parsed as a NewTransactionResult.
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        // Only 200 yields a result. Other success codes such as 201 match no
                        // branch and reach the final else, which throws.
                        if (status_ == 200)
                        {
                            // The 200 body is deserialized into NewTransactionResult. A missing
                            // object is rejected just below rather than returned, so this method
                            // never hands back null.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.NewTransactionResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            // On this endpoint 404 carries the skill-not-found message, not the
                            // transaction-not-found message used by the routes that name a
                            // transaction.
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Skill not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>Adds the files to the transaction. </summary>
        /// <param name="transactionId">Transaction identifier</param>
        /// <param name="model">Model</param>
        /// <param name="files">Transaction files</param>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task ApiPublicapiV1TransactionsFilesAsync(System.Guid transactionId, Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionMetadataDto model, System.Collections.Generic.IEnumerable<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileParameter> files)
        {
            // The method takes no token parameter, so a local None token feeds SendAsync and every
            // error-body read. The caller cannot cancel this upload.
            var cancellationToken = global::System.Threading.CancellationToken.None;
            var url_ = new System.Text.StringBuilder();
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions/{transactionId}/files");
            url_.Replace("{transactionId}", System.Uri.EscapeDataString(ConvertToString(transactionId, System.Globalization.CultureInfo.InvariantCulture)));

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The multipart body is built the same way as for document source files: an
                    // unquoted Guid boundary, a JSON "Model" part, then one "Files" part per
                    // FileParameter.
                    var boundary_ = System.Guid.NewGuid().ToString();
                    var content_ = new global::System.Net.Http.MultipartFormDataContent(boundary_);
                    content_.Headers.Remove("Content-Type");
                    content_.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary_);
                    if (model == null)
                        throw new System.ArgumentNullException("model");
                    var model_content_ = new global::System.Net.Http.StringContent(JsonConvert.SerializeObject(model, _settings.Value));

                    content_.Add(model_content_, "Model");

                    if (files == null)
                        throw new System.ArgumentNullException("files");
                    // Parts are added in the order the sequence yields them, and
                    // MultipartFormDataContent writes them to the body in that same order after
                    // the Model part.
                    foreach (var item_ in files) {
                        var filesContent_ = new global::System.Net.Http.StreamContent(item_.Data);
                        if (!string.IsNullOrEmpty(item_.ContentType))
                            filesContent_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse(item_.ContentType);

                        content_.Add(
                            filesContent_,
                            "Files",
                            item_.FileName ?? "Files");
                    }

                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        // 200 is the only success here. Any body the server sent is dropped when
                        // the response is disposed.
                        if (status_ == 200)
                        {
                            return;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Invalid required parameter or max file size exceeded", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction belongs to another tenant", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 409)
                        {
                            // A 409 is reported with the maximum-files message, the same wording
                            // used on the document upload route.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Max files count exceeded", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>Starts the processing of the transaction. </summary>
        /// <param name="transactionId">Transaction identifier</param>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task ApiPublicapiV1TransactionsStartAsync(System.Guid transactionId)
        {
            // Like the transaction files method, this one takes no token and uses None internally,
            // so starting a transaction cannot be cancelled by the caller.
            var cancellationToken = global::System.Threading.CancellationToken.None;
            var url_ = new System.Text.StringBuilder();
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions/{transactionId}/start");
            // The start action is addressed by the fixed "/start" segment after the escaped
            // transaction id.
            url_.Replace("{transactionId}", System.Uri.EscapeDataString(ConvertToString(transactionId, System.Globalization.CultureInfo.InvariantCulture)));

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // The POST carries an explicit empty UTF-8 string with Content-Type
                    // application/json. The request therefore has zero-length content with a
                    // declared type rather than no content at all.
                    request_.Content = new global::System.Net.Http.StringContent(string.Empty, System.Text.Encoding.UTF8, "application/json");
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        // A 200 is the only success. The call returns without reading any body.
                        if (status_ == 200)
                        {
                            return;
                        }
                        else
                        if (status_ == 400)
                        {
                            // A 400 on start is reported with the generic invalid-parameters
                            // message. The parsed ProblemDetails is where any reason given by the
                            // server would appear.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction belongs to another tenant", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>Creates a transaction with the files and starts it. </summary>
        /// <param name="skillId">Skill identifier</param>
        /// <param name="model">Model</param>
        /// <param name="files">Transaction files</param>
        /// <returns>Success</returns>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.CreatedTransactionResult> ApiPublicapiV1TransactionsLaunchAsync(string skillId, Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionLaunchMetadataDto model, System.Collections.Generic.IEnumerable<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileParameter> files, global::System.Threading.CancellationToken cancellationToken)
        {
            // Launch takes its skill identifier in the query string rather than the path. Its body
            // has the same multipart shape as the two file-upload methods.
            var url_ = new System.Text.StringBuilder();
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions/launch");
            // Both the parameter name and its value are escaped, and "?" is appended directly
            // because the fixed path has no query yet. A skillId of "a b", for example, produces
            // "?skillId=a%20b".
            url_.Append("?").Append(System.Uri.EscapeDataString("skillId")).Append("=").Append(System.Uri.EscapeDataString(ConvertToString(skillId, System.Globalization.CultureInfo.InvariantCulture)));

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    var boundary_ = System.Guid.NewGuid().ToString();
                    var content_ = new global::System.Net.Http.MultipartFormDataContent(boundary_);
                    content_.Headers.Remove("Content-Type");
                    content_.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary_);
                    // model and files are checked only after the URL has been built, but a null
                    // argument still throws before anything is sent.
                    if (model == null)
                        throw new System.ArgumentNullException("model");
                    var model_content_ = new global::System.Net.Http.StringContent(JsonConvert.SerializeObject(model, _settings.Value));

                    content_.Add(model_content_, "Model");

                    if (files == null)
                        throw new System.ArgumentNullException("files");
                    foreach (var item_ in files) {
                        var filesContent_ = new global::System.Net.Http.StreamContent(item_.Data);
                        if (!string.IsNullOrEmpty(item_.ContentType))
                            filesContent_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse(item_.ContentType);

                        content_.Add(
                            filesContent_,
                            "Files",
                            item_.FileName ?? "Files");
                    }

                    request_.Content = content_;
                    request_.Method = new global::System.Net.Http.HttpMethod("POST");
                    // Unlike the other multipart uploads, this request adds an Accept of
                    // text/plain, and a result body is read on success.
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            // The 200 body is read as a CreatedTransactionResult. If
                            // ReadObjectResponseAsync yields no object, the method throws instead
                            // of returning null.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.CreatedTransactionResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            // The 400 message names both a bad parameter and an oversized file.
                            // Which one applies has to come from the parsed ProblemDetails.
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Invalid required parameter or max file size exceeded", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            // On launch a 404 is attributed to the skill, which matches the
                            // skillId query parameter this route takes.
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Skill not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 409)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            // A 409 maps to the max-files message, as on the other upload routes.
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Max files count exceeded", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// This overload reads the transaction with no cancellation token.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDto> ApiPublicapiV1TransactionsGetAsync(System.Guid transactionId)
        {
            // Forwards with None, so the read of the transaction cannot be cancelled by the
            // caller.
            return ApiPublicapiV1TransactionsGetAsync(transactionId, global::System.Threading.CancellationToken.None);
        }

        /// <summary>Returns the transaction with its status and documents. </summary>
        /// <param name="transactionId">Transaction identifier</param>
        /// <returns>Success</returns>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDto> ApiPublicapiV1TransactionsGetAsync(System.Guid transactionId, global::System.Threading.CancellationToken cancellationToken)
        {
            // The GET uses the same route as the transaction delete further down. Only the HTTP
            // method tells the server which action to perform.
            var url_ = new System.Text.StringBuilder();
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions/{transactionId}");
            url_.Replace("{transactionId}", System.Uri.EscapeDataString(ConvertToString(transactionId, System.Globalization.CultureInfo.InvariantCulture)));

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    // Accept asks for text/plain, while the 200 body is still deserialized as a
                    // TransactionDto by ReadObjectResponseAsync.
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            // The transaction DTO is returned only when ReadObjectResponseAsync
                            // yields an object. Otherwise the plain ApiException below carries the
                            // raw text with status 200.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction belongs to another tenant", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            // A 401 or 500, neither of which has a branch in any method of this
                            // class, ends here with the raw body and the status in the message.
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// This overload deletes the transaction with no cancellation token.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task ApiPublicapiV1TransactionsDeleteAsync(System.Guid transactionId)
        {
            // Forwards with None, so the transaction delete cannot be cancelled by the caller.
            return ApiPublicapiV1TransactionsDeleteAsync(transactionId, global::System.Threading.CancellationToken.None);
        }

        /// <summary>Deletes the transaction. </summary>
        /// <param name="transactionId">Transaction identifier</param>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task ApiPublicapiV1TransactionsDeleteAsync(System.Guid transactionId, global::System.Threading.CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions/{transactionId}");
            url_.Replace("{transactionId}", System.Uri.EscapeDataString(ConvertToString(transactionId, System.Globalization.CultureInfo.InvariantCulture)));

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    // DELETE on the bare transaction route, the same URL as the GET above. The
                    // method alone selects deletion.
                    request_.Method = new global::System.Net.Http.HttpMethod("DELETE");

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        // As with document deletion, only 200 is success. A 202 or 204 would match
                        // no branch and be reported as an unexpected status.
                        if (status_ == 200)
                        {
                            return;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction belongs to another tenant", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// Convenience overload for result files. The caller must dispose the returned
        /// FileResponse, since it holds the open response.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileResponse> ApiPublicapiV1TransactionsFilesDownloadAsync(System.Guid transactionId, string fileId)
        {
            return ApiPublicapiV1TransactionsFilesDownloadAsync(transactionId, fileId, global::System.Threading.CancellationToken.None);
        }

        /// <summary>Downloads a result file of the transaction. </summary>
        /// <param name="transactionId">Transaction identifier</param>
        /// <param name="fileId">File identifier</param>
        /// <returns>Success</returns>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileResponse> ApiPublicapiV1TransactionsFilesDownloadAsync(System.Guid transactionId, string fileId, global::System.Threading.CancellationToken cancellationToken)
        {
            // fileId is required and is checked before the URL is built, so a null never reaches
            // ConvertToString or EscapeDataString.
            if (fileId == null)
                throw new System.ArgumentNullException("fileId");

            var url_ = new System.Text.StringBuilder();
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/transactions/{transactionId}/files/{fileId}/download");
            url_.Replace("{transactionId}", System.Uri.EscapeDataString(ConvertToString(transactionId, System.Globalization.CultureInfo.InvariantCulture)));
            // fileId is escaped as one segment between "files/" and "/download", so slashes or
            // question marks in it are encoded instead of changing the route.
            url_.Replace("{fileId}", System.Uri.EscapeDataString(ConvertToString(fileId, System.Globalization.CultureInfo.InvariantCulture)));

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    // Octet-stream is requested, and on success the response body becomes the
                    // FileResponse stream.
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("application/octet-stream"));

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        // 200 and 206 both yield a FileResponse. The status is passed through so
                        // the caller can tell a partial body from a full one.
                        if (status_ == 200 || status_ == 206)
                        {
                            // ReadAsStreamAsync on an unbuffered response returns the live body,
                            // read from the network as the caller consumes it rather than as a
                            // copy in memory.
                            var responseStream_ = response_.Content == null ? System.IO.Stream.Null : await response_.Content.ReadAsStreamAsync().ConfigureAwait(false);
                            // Both flags are cleared in the same statement as the construction, so
                            // no await runs between handing over the response and the finally
                            // blocks choosing to skip its disposal.
                            var fileResponse_ = new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.FileResponse(status_, headers_, responseStream_, null, response_); disposeClient_ = false; disposeResponse_ = false; // response is disposed by FileResponse
                            return fileResponse_;
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction belongs to another tenant", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>
        /// This overload lists the skills with no cancellation token.
        /// </summary>
        public virtual global::System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.SkillListItemDto>> ApiPublicapiV1SkillsGetAsync()
        {
            // Forwards with None and returns the published skills.
            return ApiPublicapiV1SkillsGetAsync(global::System.Threading.CancellationToken.None);
        }

        /// <summary>Returns the published skills. </summary>
        /// <returns>Success</returns>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<System.Collections.Generic.ICollection<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.SkillListItemDto>> ApiPublicapiV1SkillsGetAsync(global::System.Threading.CancellationToken cancellationToken)
        {
            var url_ = new System.Text.StringBuilder();
            // The skills list has no route values, so the URL is the trimmed base plus a fixed
            // path.
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/skills");

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            // The 200 body is read as an ICollection of SkillListItemDto. A
                            // non-null empty collection passes the null check and is returned.
                            // Only a missing object leads to the exception below.
                            var objectResponse_ = await ReadObjectResponseAsync<System.Collections.Generic.ICollection<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.SkillListItemDto>>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            // The list call has no 404 branch, so a 404 would reach the generic
                            // else below with its raw body text.
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }

        /// <summary>Returns the skill with its fields. </summary>
        /// <param name="skillId">Skill identifier</param>
        /// <returns>Success</returns>
        /// <exception cref="Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException">A server side error occurred.</exception>
        public virtual async global::System.Threading.Tasks.Task<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.SkillDto> ApiPublicapiV1SkillsGetAsync(string skillId)
        {
            // This overload shares its name with the list call but takes a string instead of a
            // CancellationToken. It uses a local None token, so the lookup cannot be cancelled.
            var cancellationToken = global::System.Threading.CancellationToken.None;
            // skillId is checked before the URL is built, so a null never reaches ConvertToString
            // or EscapeDataString.
            if (skillId == null)
                throw new System.ArgumentNullException("skillId");

            var url_ = new System.Text.StringBuilder();
            url_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "")
                .Append("/api/publicapi/v1/skills/{skillId}");
            // The id is escaped as one path segment, so a value such as "x/y" is sent as "x%2Fy"
            // and addresses a single skill.
            url_.Replace("{skillId}", System.Uri.EscapeDataString(ConvertToString(skillId, System.Globalization.CultureInfo.InvariantCulture)));

            var client_ = _httpClient;
            var disposeClient_ = false;
            try
            {
                using (var request_ = new global::System.Net.Http.HttpRequestMessage())
                {
                    request_.Method = new global::System.Net.Http.HttpMethod("GET");
                    request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

                    var url__ = url_.ToString();
                    request_.RequestUri = new System.Uri(url__, System.UriKind.RelativeOrAbsolute);

                    PrepareRequest(client_, request_, url__);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
                    var disposeResponse_ = true;
                    try
                    {
                        var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
                        if (response_.Content != null && response_.Content.Headers != null)
                        {
                            foreach (var item_ in response_.Content.Headers)
                                headers_[item_.Key] = item_.Value;
                        }

                        ProcessResponse(client_, response_);

                        var status_ = (int)response_.StatusCode;
                        if (status_ == 200)
                        {
                            // The skill DTO is returned only when ReadObjectResponseAsync yields
                            // an object. A 200 without one throws a plain ApiException.
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.SkillDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            return objectResponse_.Object;
                        }
                        else
                        if (status_ == 400)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 403)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        if (status_ == 404)
                        {
                            var objectResponse_ = await ReadObjectResponseAsync<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
                            if (objectResponse_.Object == null)
                            {
                                throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
                            }
                            // A 404 here carries the skill-not-found message together with the
                            // parsed ProblemDetails.
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Skill not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
                        }
                        else
                        {
                            var responseText_ = response_.Content == null ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
                            // Any other status, such as 401 or 500, ends here with the raw body
                            // text, and the response is disposed in the finally block that
                            // follows.
                            throw new Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
                        }
                    }
                    finally
                    {
                        if (disposeResponse_)
                            response_.Dispose();
                    }
                }
            }
            finally
            {
                if (disposeClient_)
                    client_.Dispose();
            }
        }
    }
}
