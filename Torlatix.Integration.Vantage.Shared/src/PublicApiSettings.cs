using System;

namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    public sealed class PublicApiSettings
    {
        public PublicApiSettings(string baseUrl, ProxySettings proxySettings, AuthenticationSettings authSettings,
            bool ignoreSslErrors = false)
        {
            var normalizedBaseUrl = baseUrl?.TrimEnd('/');

            if (normalizedBaseUrl == null) throw new ArgumentNullException(nameof(baseUrl));

            BaseUrl = normalizedBaseUrl;
            ProxySettings = proxySettings;
            // Authentication settings are required, while proxy settings may be null.
            AuthSettings = authSettings ?? throw new ArgumentNullException(nameof(authSettings));
            IgnoreSslErrors = ignoreSslErrors;
        }

        public string BaseUrl { get; }

        public ProxySettings ProxySettings { get; }

        public AuthenticationSettings AuthSettings { get; }

        public bool IgnoreSslErrors { get; }
    }
}
