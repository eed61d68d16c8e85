/*
 * Builds a tool instance and, when the tool implements `IConfigurable`, parses its configuration
 * from an XML fragment before handing it over. Success returns the tool with a null `err`; any
 * failure returns null with the message in `err`. Both outcomes are logged. The static constructor
 * adjusts process-wide TLS settings once, before the factory is first used.
 */
using Torlatix.Dalladex.Vantage.Connector.Models;
using System;
using System.Linq;
using System.Net;
using System.Xml;

namespace Torlatix.Dalladex.Vantage.Connector.Tools
{
    /// <summary>
    /// Vantage tool factory.
    /// </summary>
    public static class VantageToolFactory
    {
        /// <summary>
        /// Using `|=` adds TLS 1.0, 1.1 and 1.2 to the protocols already enabled in
        /// `ServicePointManager` without removing any.
        /// </summary>
        static VantageToolFactory() => ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

        /// <summary>
        /// Creates a tool instance.
        /// </summary>
        /// <typeparam name="T">Tool type.</typeparam>
        /// <param name="xml">Tool configuration xml.</param>
        /// <param name="err">Error message if returned object is <see langword="null"/>.</param>
        public static T FromConfigurationXml<T>(string xml, out string err)
            where T : class, ITool, new()
        {
            bool GetSkillNameRequired(object tool)
            {
                // This reads the attribute from the runtime type, inherited attributes included;
                // with no attribute, skill name is not required.
                return (tool.GetType().GetCustomAttributes(typeof(VantageToolAttribute), inherit: true).FirstOrDefault() as VantageToolAttribute)?.SkillNameRequired ?? false;
            }

            try
            {
                var result = new T();
                var configurable = result as IConfigurable;
                if (configurable == null)
                {
                    // Tools that take no configuration skip XML parsing entirely.
                    return SuccessResult(out err, result);
                }

                // A null resolver stops the document from fetching external resources while
                // loading.
                var doc = new XmlDocument { XmlResolver = null };
                // Wrapping in a root element lets the input be a fragment with several top-level
                // elements.
                doc.LoadXml($"<root>{xml}</root>");

                if (!VantageToolConfiguration.TryParseXml((XmlElement)doc.DocumentElement.SelectSingleNode("Configuration"), out var configuration, out err, GetSkillNameRequired(result)))
                {
                    // `TryParseXml` has already set `err`; passing it on here only adds the log
                    // entry.
                    return ErrorResult(out err, err);
                }

                configurable.Configuration = configuration;

                return SuccessResult(out err, result);
            }
            catch (Exception ex)
            {
                // Any exception, including malformed XML, becomes the full exception text in
                // `err`.
                return ErrorResult(out err, $"{ex}");
            }

            T SuccessResult(out string err, T result = null)
            {
                VantageLogger.Log($"[{typeof(T).Name}] Tool successfully created.");
                err = null;
                return result;
            }

            T ErrorResult(out string err, string errorMsg)
            {
                VantageLogger.Log($"[{typeof(T).Name}] Failed to create tool. Error: {errorMsg}");
                err = errorMsg;
                return null;
            }
        }
    }
}
