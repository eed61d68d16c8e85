/*
 * Sends HTTP calls that update one subscription and that create, list or fetch documents of a
 * transaction, building each URL from BaseUrl plus a path with escaped GUID segments. Every method
 * runs the same sequence: build the request, let PrepareRequest adjust it, send it with the shared
 * _httpClient reading only headers, merge response and content headers into one dictionary, hand
 * the response to ProcessResponse, then branch on the status code. The PUT and both GETs return an
 * object read through ReadObjectResponseAsync on 200. Error codes raise ApiException, typed with
 * ProblemDetails when that body is parsed. Overloads without a token forward with
 * CancellationToken.None, and each request and response is disposed when its method exits.
 */
namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
	public partial class Client : System.IDisposable
	{
		/// <summary>
		/// Sends the LicenseIncrementRequest as a JSON body in a PUT to the subscription's URL and
		/// returns the parsed SubscriptionShortDto on 200; 404 and 400 become ApiException, and so
		/// does a 200 whose body yields no object.
		/// </summary>
		public virtual async global::System.Threading.Tasks.Task<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.SubscriptionShortDto> ApiPublicapiV1SubscriptionsPutAsync(global::System.Guid subscriptionId, global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.LicenseIncrementRequest body, global::System.Threading.CancellationToken cancellationToken)
		{
			var urlBuilder_ = new global::System.Text.StringBuilder();
			// A trailing slash on BaseUrl is trimmed so the joined path never has a double slash;
			// a null BaseUrl leaves a relative URL, which the request URI accepts through
			// RelativeOrAbsolute.
			urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/api/publicapi/v1/subscriptions/{subscriptionId}");
			// Replace swaps every occurrence of the placeholder, and the GUID text goes through
			// EscapeDataString, so any reserved character would be percent-encoded rather than
			// change the path.
			urlBuilder_.Replace("{subscriptionId}", global::System.Uri.EscapeDataString(ConvertToString(subscriptionId, global::System.Globalization.CultureInfo.InvariantCulture)));

			// _httpClient is used as it is; disposeClient_ stays false on every path in this
			// method, so the outer finally leaves the client open for later calls.
			var client_ = _httpClient;
			var disposeClient_ = false;
			try
			{
				// The using disposes the request, and with it the StringContent attached below,
				// only after the response has been fully handled.
				using (var request_ = new global::System.Net.Http.HttpRequestMessage())
				{
					// The body is serialized with the shared _settings.Value, so serializer
					// options are the same for every call; a null body is still sent, as the JSON
					// literal null.
					var content_ = new global::System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body, _settings.Value));
					// StringContent defaults to text/plain, so the content type is replaced here
					// after construction; the header is set on the content, not on the request.
					content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json-patch+json");
					request_.Content = content_;
					request_.Method = new global::System.Net.Http.HttpMethod("PUT");
					request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

					var url_ = urlBuilder_.ToString();
					request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

					// PrepareRequest receives the request after its method, headers, body and URI
					// are set, along with the URL string, so whatever it changes is what gets
					// sent.
					PrepareRequest(client_, request_, url_);

					// ResponseHeadersRead makes SendAsync complete once the headers arrive,
					// leaving the body unread until a branch below reads it; this is why the
					// response is disposed in the finally.
					var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
					var disposeResponse_ = true;
					try
					{
						// Response headers and content headers are merged into one dictionary that
						// is passed to ReadObjectResponseAsync and to every exception; a content
						// header with the same name as a response header replaces it.
						var headers_ = global::System.Linq.Enumerable.ToDictionary(response_.Headers, h_ => h_.Key, h_ => h_.Value);
						if (response_.Content != null && response_.Content.Headers != null)
						{
							foreach (var item_ in response_.Content.Headers)
								headers_[item_.Key] = item_.Value;
						}

						// ProcessResponse runs before the status is inspected and before any of
						// the body is read, so it sees every response, error codes included.
						ProcessResponse(client_, response_);

						// Casting to int lets codes with no named HttpStatusCode member still
						// reach the final else and appear in its message, e.g. 418 gives "The HTTP
						// status code of the response was not expected (418)."
						var status_ = (int)response_.StatusCode;
						if (status_ == 200)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.SubscriptionShortDto>(response_, headers_, cancellationToken).ConfigureAwait(false);
							// A 200 whose body yields no object is still a failure; the exception
							// carries the status and the raw text so the caller can see what
							// actually came back.
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							return objectResponse_.Object;
						}
						else if (status_ == 404)
						{
							// A 404 body is parsed as ProblemDetails and thrown as
							// ApiException<ProblemDetails>, so a caller catching that generic type
							// gets the parsed object as well as the text.
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Subscription not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else if (status_ == 400)
						{
							// For 400 the body is read as plain text with no parsing; missing
							// content gives an empty string here, while the fallback branch below
							// passes null.
							var responseText_ = (response_.Content == null) ? string.Empty : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Some parameters are invalid", status_, responseText_, headers_, null);
						}
						else
						{
							// Any other status, including other 2xx codes such as 201 or 204, ends
							// here and throws with whatever text the body holds.
							var responseText_ = (response_.Content == null) ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
						}
					}
					finally
					{
						// disposeResponse_ never turns false in this method, so the response is
						// disposed on every exit; a returned object has already been read by the
						// awaited call before this runs.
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
		/// Forwards with CancellationToken.None, so a caller using this overload cannot cancel the
		/// request.
		/// </summary>
		public virtual System.Threading.Tasks.Task ApiPublicapiV1TransactionsDocumentsPostAsync(global::System.Guid transactionId, global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentCreateRequest body)
		{
			return ApiPublicapiV1TransactionsDocumentsPostAsync(transactionId, body, global::System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Posts a TransactionDocumentCreateRequest to the transaction's documents URL; the task
		/// completes normally only when the status is 200, and every other status ends in an
		/// ApiException.
		/// </summary>
		public virtual async global::System.Threading.Tasks.Task ApiPublicapiV1TransactionsDocumentsPostAsync(global::System.Guid transactionId, global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentCreateRequest body, global::System.Threading.CancellationToken cancellationToken)
		{
			var urlBuilder_ = new global::System.Text.StringBuilder();
			// Same path as the document list GET below; only the HTTP method and the body tell the
			// two calls apart.
			urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/api/publicapi/v1/transactions/{transactionId}/documents");
			urlBuilder_.Replace("{transactionId}", global::System.Uri.EscapeDataString(ConvertToString(transactionId, global::System.Globalization.CultureInfo.InvariantCulture)));

			// Same client handling as the PUT: the shared client is borrowed and never disposed
			// here.
			var client_ = _httpClient;
			var disposeClient_ = false;
			try
			{
				using (var request_ = new global::System.Net.Http.HttpRequestMessage())
				{
					var content_ = new global::System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body, _settings.Value));
					content_.Headers.ContentType = global::System.Net.Http.Headers.MediaTypeHeaderValue.Parse("application/json-patch+json");
					request_.Content = content_;
					// No Accept header is added here, unlike in the PUT and the GET methods.
					request_.Method = new global::System.Net.Http.HttpMethod("POST");

					var url_ = urlBuilder_.ToString();
					request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

					PrepareRequest(client_, request_, url_);

					// Headers-only completion again; the body is read only by branches that need
					// it.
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
						if (status_ == 201)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.NewTransactionDocumentResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.NewTransactionDocumentResult>("Success", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else if (status_ == 400)
						{
							// 400, 403 and 404 share one shape: parse ProblemDetails, throw a
							// plain ApiException with the raw text when nothing is parsed,
							// otherwise throw ApiException<ProblemDetails> with a message for that
							// status.
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else if (status_ == 403)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else if (status_ == 404)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						if (status_ == 200)
						{
							// A 200 returns at once without reading the body; the finally still
							// disposes the response, which drops any content left unread.
							return;
						}
						else
						{
							// Codes matched by no branch read the body as text, or null when there
							// is no content, and report the code in the message.
							var responseText_ = (response_.Content == null) ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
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
		/// Token-free overload of the document list; forwards CancellationToken.None.
		/// </summary>
		public virtual System.Threading.Tasks.Task<global::System.Collections.Generic.ICollection<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentResult>> ApiPublicapiV1TransactionsDocumentsGetAsync(global::System.Guid transactionId)
		{
			return ApiPublicapiV1TransactionsDocumentsGetAsync(transactionId, global::System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Lists a transaction's documents with a GET to the same documents URL the POST uses,
		/// returning the deserialized collection on 200 and throwing for 400, 403, 404 and any
		/// other code.
		/// </summary>
		public virtual async global::System.Threading.Tasks.Task<global::System.Collections.Generic.ICollection<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentResult>> ApiPublicapiV1TransactionsDocumentsGetAsync(global::System.Guid transactionId, global::System.Threading.CancellationToken cancellationToken)
		{
			var urlBuilder_ = new global::System.Text.StringBuilder();
			urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/api/publicapi/v1/transactions/{transactionId}/documents");
			urlBuilder_.Replace("{transactionId}", global::System.Uri.EscapeDataString(ConvertToString(transactionId, global::System.Globalization.CultureInfo.InvariantCulture)));

			var client_ = _httpClient;
			var disposeClient_ = false;
			try
			{
				using (var request_ = new global::System.Net.Http.HttpRequestMessage())
				{
					// A GET carries no body, so no content or content type is set on this request.
					request_.Method = new global::System.Net.Http.HttpMethod("GET");
					request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

					var url_ = urlBuilder_.ToString();
					request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

					PrepareRequest(client_, request_, url_);

                    var response_ = await client_.SendAsync(request_, global::System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
					var disposeResponse_ = true;
					try
					{
						// Headers are gathered before the status check so that every exception
						// raised below carries them, whatever the status.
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
							var objectResponse_ = await ReadObjectResponseAsync<global::System.Collections.Generic.ICollection<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentResult>>(response_, headers_, cancellationToken).ConfigureAwait(false);
							// Only a null result throws; any non-null collection, an empty one
							// included, is returned as it is.
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							return objectResponse_.Object;
						}
						else if (status_ == 400)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else if (status_ == 403)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else if (status_ == 404)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						{
							var responseText_ = (response_.Content == null) ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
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
		/// This overload adds documentId, which selects a single document instead of the list; it
		/// forwards CancellationToken.None.
		/// </summary>
		public virtual System.Threading.Tasks.Task<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentResult> ApiPublicapiV1TransactionsDocumentsGetAsync(global::System.Guid transactionId, global::System.Guid documentId)
		{
			return ApiPublicapiV1TransactionsDocumentsGetAsync(transactionId, documentId, global::System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Fetches one document of a transaction and returns it on 200; both GUIDs are escaped into
		/// the path, and errors follow the same status branches as the list call.
		/// </summary>
		public virtual async global::System.Threading.Tasks.Task<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentResult> ApiPublicapiV1TransactionsDocumentsGetAsync(global::System.Guid transactionId, global::System.Guid documentId, global::System.Threading.CancellationToken cancellationToken)
		{
			var urlBuilder_ = new global::System.Text.StringBuilder();
			urlBuilder_.Append(BaseUrl != null ? BaseUrl.TrimEnd('/') : "").Append("/api/publicapi/v1/transactions/{transactionId}/documents/{documentId}");
			urlBuilder_.Replace("{transactionId}", global::System.Uri.EscapeDataString(ConvertToString(transactionId, global::System.Globalization.CultureInfo.InvariantCulture)));
			// The two placeholders have distinct names, so neither replacement can touch the
			// other: transactionId fills only {transactionId} and documentId only {documentId},
			// whichever runs first.
			urlBuilder_.Replace("{documentId}", global::System.Uri.EscapeDataString(ConvertToString(documentId, global::System.Globalization.CultureInfo.InvariantCulture)));

			var client_ = _httpClient;
			var disposeClient_ = false;
			try
			{
				using (var request_ = new global::System.Net.Http.HttpRequestMessage())
				{
					request_.Method = new global::System.Net.Http.HttpMethod("GET");
					request_.Headers.Accept.Add(global::System.Net.Http.Headers.MediaTypeWithQualityHeaderValue.Parse("text/plain"));

					var url_ = urlBuilder_.ToString();
					request_.RequestUri = new global::System.Uri(url_, global::System.UriKind.RelativeOrAbsolute);

					PrepareRequest(client_, request_, url_);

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
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.TransactionDocumentResult>(response_, headers_, cancellationToken).ConfigureAwait(false);
							// As in the list call, a 200 whose body yields no object throws
							// instead of returning null.
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							return objectResponse_.Object;
						}
						else if (status_ == 400)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Some parameters are invalid", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else if (status_ == 403)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Forbidden", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else if (status_ == 404)
						{
							var objectResponse_ = await ReadObjectResponseAsync<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>(response_, headers_, cancellationToken).ConfigureAwait(false);
							if (objectResponse_.Object == null)
							{
								throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("Response was null which was not expected.", status_, objectResponse_.Text, headers_, null);
							}
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException<global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ProblemDetails>("Transaction not found", status_, objectResponse_.Text, headers_, objectResponse_.Object, null);
						}
						else
						{
							var responseText_ = (response_.Content == null) ? null : await response_.Content.ReadAsStringAsync().ConfigureAwait(false);
							throw new global::Torlatix.Integration.Vantage.Shared.PublicApi.Contracts.ApiException("The HTTP status code of the response was not expected (" + status_ + ").", status_, responseText_, headers_, null);
						}
					}
					finally
					{
						// The response is disposed on all paths, as in the other methods; the
						// enclosing using then disposes the request.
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
