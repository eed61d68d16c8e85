using System;
using Serilog.Core;
using Serilog.Events;

namespace Torlatix.Rpa.Vantage.BluePrism
{
    /// <summary>
    /// Adds the current log file path to each event under "LogFilePath"; the state is static, so
    /// all instances share it.
    /// </summary>
    internal sealed class LogFileNameEnricher : ILogEventEnricher
    {
        public const string PropertyName = "LogFilePath";
        private static bool _needUpdateProperty = true;
        private static LogEventProperty _property;
        private static string _filePath;

        public static string FilePath
        {
            set
            {
                // Blank values are ignored, so the path can't be cleared once it is set.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                // A path differing only by case doesn't trigger a rebuild of the property.
                if (string.Equals(_filePath, value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                // The path is set before the flag, so an enricher that sees the flag reads the new
                // path.
                _filePath = value;
                _needUpdateProperty = true;
            }
        }

        /// <summary>Enrich the log event.</summary>
        /// <param name="logEvent">The log event to enrich.</param>
        /// <param name="propertyFactory">Factory for creating new properties to add to the event.</param>
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            if (string.IsNullOrWhiteSpace(_filePath))
            {
                return;
            }

            // The property is built once per path change and then reused for every event.
            if (_needUpdateProperty)
            {
                _needUpdateProperty = false;
                _property = propertyFactory.CreateProperty(PropertyName, _filePath);
            }

            if (_property != null)
            {
                // A "LogFilePath" value already on the event is kept.
                logEvent.AddPropertyIfAbsent(_property);
            }
        }
    }
}
