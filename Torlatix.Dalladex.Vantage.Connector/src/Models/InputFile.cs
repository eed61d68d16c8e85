using System.Collections.Generic;
using System.IO;

namespace Torlatix.Dalladex.Vantage.Connector.Models
{
    /// <summary>
    /// Input file model.
    /// </summary>
    public class InputFile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InputFile"/> class.
        /// </summary>
        /// <param name="fi">File info.</param>
        /// <param name="fileParams">Additional file parameters.</param>
        public InputFile(FileInfo fi, IDictionary<string, string> fileParams = null)
        {
            FileInfo = fi;
            // FileParams is never null, so metadata building can enumerate it without a check.
            FileParams = fileParams ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Gets File info.
        /// </summary>
        public FileInfo FileInfo { get; }

        /// <summary>
        /// Additional parameters for file.
        /// </summary>
        public IDictionary<string, string> FileParams { get; }
    }
}
