/*
 * Immutable holder for an optional proxy address and its credentials; every value defaults to
 * null, which is how the wrapper's constructor without proxy arguments builds it.
 */
namespace Torlatix.Integration.Vantage.Shared.PublicApi
{
    public sealed class ProxySettings
    {
        public ProxySettings(string url = null, string user = null, string password = null, string domain = null)
        {
            Url = url;
            User = user;
            Password = password;
            Domain = domain;
        }

        public string Url { get; }
        public string User { get; }
        public string Password { get; }
        public string Domain { get; }
    }
}
