using System.Collections.Generic;

namespace Torlatix.Dalladex.Vantage.Connector
{
    /// <summary>
    /// Vantage tool interface.
    /// </summary>
    public interface ITool
    {
        /// <summary>
        /// Gets output columns.
        /// </summary>
        IReadOnlyDictionary<string, ColumnMetaInfo> OutputColumns { get; }

        /// <summary>
        /// Processes a single record.
        /// </summary>
        /// <param name="input">Input record.</param>
        /// <returns>Generated records.</returns>
        IEnumerable<IReadOnlyDictionary<string, object>> ProcessRecord(IReadOnlyDictionary<string, object> input);
    }
}
