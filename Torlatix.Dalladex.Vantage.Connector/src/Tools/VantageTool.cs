/*
 * Adapts a strongly typed tool to the dictionary-based `ITool` contract using reflection. Incoming
 * dictionaries are mapped onto a new `TInput` by matching property names, and the result goes to
 * the derived `ProcessTypedRecord`. Each `TOutput` it yields becomes a dictionary keyed by
 * property name. `OutputColumns` describes those same `TOutput` properties, so the column names
 * and the dictionary keys match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace Torlatix.Dalladex.Vantage.Connector.Tools
{
    /// <summary>
    /// Vantage tool base class.
    /// </summary>
    /// <typeparam name="TInput">Input record type.</typeparam>
    /// <typeparam name="TOutput">Output record type.</typeparam>
    public abstract class VantageTool<TInput, TOutput> : ITool
        where TInput : new()
        where TOutput : OutputRecordBase
    {
        /// <inheritdoc />
        public virtual IReadOnlyDictionary<string, ColumnMetaInfo> OutputColumns
        {
            get
            {
                // A new dictionary is built on every access.
                var columns = new Dictionary<string, ColumnMetaInfo>();

                foreach (var p in typeof(TOutput).GetProperties())
                {
                    if (p.PropertyType == typeof(string))
                    {
                        // A string property with `[MaxLength(256)]` gets length 256; without the
                        // attribute the length is 0.
                        var maxLengthAttribute = p.GetCustomAttributes(typeof(MaxLengthAttribute), inherit: true).FirstOrDefault() as MaxLengthAttribute;
                        columns.Add(p.Name, new ColumnMetaInfo(p.Name, p.PropertyType, maxLengthAttribute?.Length ?? 0));
                    }
                    else if (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        // Nullable columns are reported by their underlying type, so an `int?`
                        // property appears as `int` with length 0.
                        var underlyingType = Nullable.GetUnderlyingType(p.PropertyType);
                        columns.Add(p.Name, new ColumnMetaInfo(p.Name, underlyingType, 0));
                    }
                    else
                    {
                        columns.Add(p.Name, new ColumnMetaInfo(p.Name, p.PropertyType, 0));
                    }
                }

                return columns;
            }
        }

        /// <summary>
        /// Processes single record.
        /// </summary>
        /// <param name="input">Input record.</param>
        /// <returns>Generated records.</returns>
        /// <exception cref="MessageException">Error processing input.</exception>
        public IEnumerable<IReadOnlyDictionary<string, object>> ProcessRecord(IReadOnlyDictionary<string, object> input)
        {
            try
            {
                // The catch covers mapping and the call itself. With an iterator-based
                // `ProcessTypedRecord`, its body runs later, during enumeration, after this method
                // has returned.
                var outputRecords = ProcessTypedRecord(MapFromDictionary(input));
                // Projection is lazy. Every public `TOutput` property becomes a key, including
                // those whose value is null.
                return outputRecords.Select(r => typeof(TOutput).GetProperties().ToDictionary(p => p.Name, p => p.GetValue(r)));
            }
            catch (Exception ex)
            {
                VantageLogger.Log($"Exception occurred: {Environment.NewLine}{ex}");
                // A bare `throw` rethrows the logged exception with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Processes a single record from the configured input stream.
        /// </summary>
        /// <param name="input">Input record.</param>
        protected abstract IEnumerable<TOutput> ProcessTypedRecord(TInput input);

        private TInput MapFromDictionary(IReadOnlyDictionary<string, object> input)
        {
            var output = new TInput();
            foreach (var p in typeof(TInput).GetProperties())
            {
                var isFound = input.TryGetValue(p.Name, out var value);
                // Properties with no matching input key are given null.
                var v = isFound ? value : null;
                // Only Guid and nullable Guid properties are converted, by parsing the value's
                // string form; a malformed string throws `FormatException`. Any other value is
                // assigned as is, so reflection rejects a value of the wrong type.
                var resultVal = v != null && (p.PropertyType == typeof(Guid) || p.PropertyType == typeof(Guid?)) ? Guid.Parse(v.ToString()) : v;
                p.SetValue(output, resultVal);
            }

            return output;
        }
    }
}
