namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    using System = global::System;
    using Torlatix.Integration.Vantage.Shared.PublicApi.Contracts;

    /// <summary>
    /// The hand-written part of the client: construction from the settings, sign-in and the call
    /// wrappers, and the hooks that the generated endpoint methods call.
    /// </summary>
    public partial class Client
    {
        private readonly PublicApiSettings _publicApiSettings;
        private readonly ITokenStore<string> _tokenStore;
        private readonly System.Net.Http.HttpClient _httpClient;
        /// <summary>
        /// The settings are built once, on the first response read, and thread-safe Lazy shares
        /// them between concurrent calls.
        /// </summary>
        private readonly System.Lazy<Newtonsoft.Json.JsonSerializerSettings> _settings;

        public Client(PublicApiSettings settings, ITokenStore<string> tokenStore)
        {
            _publicApiSettings = settings ?? throw new System.ArgumentNullException(nameof(settings));
            _tokenStore = tokenStore ?? throw new System.ArgumentNullException(nameof(tokenStore));
            // True makes disposing the client also dispose the handler created here.
            _httpClient = new System.Net.Http.HttpClient(CreateHandler(settings), true);
            _settings = new System.Lazy<Newtonsoft.Json.JsonSerializerSettings>(() => new Newtonsoft.Json.JsonSerializerSettings(), true);
        }

        public string BaseUrl => _publicApiSettings.BaseUrl;

        private static System.Net.Http.HttpClientHandler CreateHandler(PublicApiSettings settings)
        {
            var handler = new System.Net.Http.HttpClientHandler();
            var proxy = settings.ProxySettings;
            // Without a proxy URL the handler keeps its default (system) proxy.
            if (!string.IsNullOrEmpty(proxy?.Url))
            {
                handler.UseProxy = true;
                handler.Proxy = new System.Net.WebProxy(proxy.Url)
                {
                    Credentials = string.IsNullOrEmpty(proxy.User) ? null : new System.Net.NetworkCredential(proxy.User, proxy.Password, proxy.Domain)
                };
            }

            if (settings.IgnoreSslErrors)
                handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => true;

            return handler;
        }

        public T Call<T>(System.Func<Client, T> call)
        {
            // Sign-in finishes before the call runs. If sign-in throws, the call is never made.
            EnsureSignedInAsync().AsSync();
            return call(this);
        }

        public void Call(System.Action<Client> call)
        {
            EnsureSignedInAsync().AsSync();
            call(this);
        }

        public async System.Threading.Tasks.Task<T> CallAsync<T>(System.Func<Client, System.Threading.Tasks.Task<T>> call)
        {
            await EnsureSignedInAsync().ConfigureAwait(false);
            return await call(this).ConfigureAwait(false);
        }

        public async System.Threading.Tasks.Task CallAsync(System.Func<Client, System.Threading.Tasks.Task> call)
        {
            await EnsureSignedInAsync().ConfigureAwait(false);
            await call(this).ConfigureAwait(false);
        }

        /// <summary>
        /// Signs in with the password grant when the token store holds no token; a refused
        /// sign-in throws ApiException with the status and the body of the answer.
        /// </summary>
        private async System.Threading.Tasks.Task EnsureSignedInAsync()
        {
            // Any non-null token counts as signed in. There is no expiry check here, so only a 401
            // in ProcessResponse clears a token.
            if (_tokenStore.Token != null)
                return;

            var auth = _publicApiSettings.AuthSettings;
            // The tenant is escaped into the path, e.g. tenant "a b" gives
            // "/auth2/a%20b/connect/token". BaseUrl is used as is, so a trailing slash gives a
            // double slash.
            var url = BaseUrl + (string.IsNullOrEmpty(auth.Tenant)
                ? "/auth2/connect/token"
                : "/auth2/" + System.Uri.EscapeDataString(auth.Tenant) + "/connect/token");
            var form = new System.Collections.Generic.Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["username"] = auth.User,
                ["password"] = auth.Password,
                ["client_id"] = auth.ClientId ?? "",
                ["client_secret"] = auth.ClientSecret ?? "",
                ["scope"] = auth.Scopes ?? "",
            };

            using (var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, url))
            {
                request.Content = new System.Net.Http.FormUrlEncodedContent(form);
                using (var response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                {
                    var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var status = (int)response.StatusCode;
                    string token = null;
                    if (response.IsSuccessStatusCode)
                    {
                        try
                        {
                            // A body that does not parse is ignored here. It ends in the
                            // empty-token check below, so the exception carries the raw text.
                            token = (string)Newtonsoft.Json.Linq.JObject.Parse(text)["access_token"];
                        }
                        catch (Newtonsoft.Json.JsonException)
                        {
                        }
                    }

                    // This covers a failed status, an unparsable body, and a missing or empty
                    // access_token.
                    if (string.IsNullOrEmpty(token))
                    {
                        // Only response headers are kept. Content headers are not included.
                        var headers = System.Linq.Enumerable.ToDictionary(response.Headers, h => h.Key, h => h.Value);
                        throw new ApiException("Sign-in failed.", status, text, headers, null);
                    }

                    // The new token replaces whatever the store holds, whatever its current value
                    // is.
                    _tokenStore.UpdateToken(_ => token);
                }
            }
        }

        private void PrepareRequest(System.Net.Http.HttpClient client, System.Net.Http.HttpRequestMessage request, string url)
        {
            // The store is read on every request, so a token cleared or renewed between calls is
            // used at once. With no token, no Authorization header is sent.
            var token = _tokenStore.Token;
            if (token != null)
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        }

        private void ProcessResponse(System.Net.Http.HttpClient client, System.Net.Http.HttpResponseMessage response)
        {
            // The service no longer takes the token, so the next call signs in again.
            if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                _tokenStore.UpdateToken(_ => null);
        }

        protected struct ObjectResponseResult<T>
        {
            public ObjectResponseResult(T responseObject, string responseText)
            {
                Object = responseObject;
                Text = responseText;
            }

            public T Object { get; }

            public string Text { get; }
        }

        protected virtual async System.Threading.Tasks.Task<ObjectResponseResult<T>> ReadObjectResponseAsync<T>(System.Net.Http.HttpResponseMessage response, System.Collections.Generic.IReadOnlyDictionary<string, System.Collections.Generic.IEnumerable<string>> headers, System.Threading.CancellationToken cancellationToken)
        {
            // With no response or no content, the result is the default of T with empty text
            // rather than null text.
            if (response == null || response.Content == null)
                return new ObjectResponseResult<T>(default(T), string.Empty);

            var responseText = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            try
            {
                var typedBody = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(responseText, _settings.Value);
                return new ObjectResponseResult<T>(typedBody, responseText);
            }
            catch (Newtonsoft.Json.JsonException exception)
            {
                var message = "Could not deserialize the response body string as " + typeof(T).FullName + ".";
                // The status and the raw body are kept so the caller can see what failed to parse.
                throw new ApiException(message, (int)response.StatusCode, responseText, headers, exception);
            }
        }

        private string ConvertToString(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // Null becomes an empty string. Other values are formatted with the given culture.
            return value == null ? "" : System.Convert.ToString(value, cultureInfo);
        }

        public void Dispose()
        {
            // This also disposes the handler, since the HttpClient was created to own it.
            _httpClient.Dispose();
        }
    }
}
