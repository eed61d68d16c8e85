using System;
using System.Xml;

namespace Torlatix.Dalladex.Vantage.Connector.Models
{
    /// <summary>
    /// Vantage tool configuration.
    /// </summary>
    public sealed class VantageToolConfiguration
    {
        /// <summary>
        /// Gets or sets Server url.
        /// </summary>
        public Uri ServerUrl { get; set; }

        /// <summary>
        /// Gets or sets Tenant.
        /// </summary>
        public string Tenant { get; set; }

        /// <summary>
        /// Gets or sets User name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets User password.
        /// </summary>
        public string UserPassword { get; set; }

        /// <summary>
        /// Gets or sets Skill name.
        /// </summary>
        public string SkillName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether proxy server should be used for connection.
        /// </summary>
        public bool EnableProxy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether system proxy server settings should be used.
        /// </summary>
        public bool UseSystemProxy { get; set; }

        /// <summary>
        /// Gets or sets a proxy server url.
        /// </summary>
        public Uri ProxyServer { get; set; }

        /// <summary>
        /// Gets or sets a proxy server username.
        /// </summary>
        public string ProxyUserName { get; set; }

        /// <summary>
        /// Gets or sets a proxy server password.
        /// </summary>
        public string ProxyPassword { get; set; }

        /// <summary>
        /// Gets or sets API call timeout.
        /// </summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Tries to parse configuration from XML.
        /// </summary>
        /// <param name="xml">Configuration xml.</param>
        /// <param name="cfg">Configuration instance.</param>
        /// <param name="err">Resulting error message</param>
        /// <param name="requireSkillName">Require skill name in configuration</param>
        /// <returns><see langword="true"/> if configuration was successfully parsed; otherwise, <see langword="false"/>.</returns>
        public static bool TryParseXml(XmlElement xml, out VantageToolConfiguration cfg, out string err, bool requireSkillName = false)
        {
            var reader = new ConfigurationXmlReader(xml);
            // Required values are read unconditionally and SkillName only when the tool needs one;
            // reader failures are collected and checked after all reads.
            cfg = new VantageToolConfiguration()
            {
                ServerUrl = reader.ReadUri(nameof(ServerUrl)),
                UserPassword = reader.ReadSecureString(nameof(UserPassword)),
                UserName = reader.ReadString(nameof(UserName)),
                SkillName = requireSkillName ? reader.ReadString(nameof(SkillName)) : null,
                // Optional
                Tenant = reader.Exists(nameof(Tenant)) ? reader.ReadString(nameof(Tenant)) : null,
                EnableProxy = reader.Exists(nameof(EnableProxy)) && reader.ReadBoolean(nameof(EnableProxy)),
            };

            // Proxy settings are read only when the proxy is enabled; otherwise they stay null or
            // false.
            if (cfg.EnableProxy)
            {
                if (reader.Exists(nameof(ProxyUserName)))
                {
                    cfg.ProxyUserName = reader.ReadString(nameof(ProxyUserName));
                }

                if (reader.Exists(nameof(ProxyPassword)))
                {
                    cfg.ProxyPassword = reader.ReadString(nameof(ProxyPassword));
                }

                cfg.UseSystemProxy = reader.Exists(nameof(UseSystemProxy)) && reader.ReadBoolean(nameof(UseSystemProxy));
                // With the system proxy in use, any configured ProxyServer is ignored.
                if (!cfg.UseSystemProxy)
                {
                    cfg.ProxyServer = reader.Exists(nameof(ProxyServer)) ? reader.ReadUri(nameof(ProxyServer)) : null;
                }
            }

            if (reader.Exists(nameof(Timeout)))
            {
                // The timeout uses TimeSpan.Parse in the current culture, e.g. "00:05:00" for five
                // minutes; an invalid string throws rather than reporting through err.
                cfg.Timeout = TimeSpan.Parse(reader.ReadString(nameof(Timeout)));
            }

            err = reader.Error;
            // A reader error takes priority; Validate runs only when reading succeeded and then
            // replaces err.
            return reader.IsSuccess && cfg.Validate(out err, requireSkillName);
        }

        /// <summary>
        /// Validates that configuration is complete.
        ///  </summary>
        /// <param name="err">Resulting error message</param>
        /// <param name="requireSkillName">Require skill name in configuration</param>
        /// <returns><see langword="true"/> if configuration is valid; otherwise, <see langword="false"/>.</returns>
        public bool Validate(out string err, bool requireSkillName = false)
        {
            if (ServerUrl == null)
            {
                return ErrorResult(out err, $"{nameof(ServerUrl)} is required.");
            }

            if (UserName == null)
            {
                return ErrorResult(out err, $"{nameof(UserName)} is required.");
            }

            if (UserPassword == null)
            {
                return ErrorResult(out err, $"{nameof(UserPassword)} is required.");
            }

            if (requireSkillName && SkillName == null)
            {
                return ErrorResult(out err, $"{nameof(SkillName)} is required.");
            }

            // An explicit proxy server is required only when the proxy is enabled without system
            // settings.
            if (EnableProxy && !UseSystemProxy && ProxyServer == null)
            {
                return ErrorResult(out err, $"{nameof(ProxyServer)} is required.");
            }

            err = null;
            return true;
        }

        static bool ErrorResult(out string err, string errorMsg)
        {
            err = errorMsg;
            return false;
        }
    }
}
