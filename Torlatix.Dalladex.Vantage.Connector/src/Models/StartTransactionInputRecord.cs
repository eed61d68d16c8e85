using System.ComponentModel.DataAnnotations;

namespace Torlatix.Dalladex.Vantage.Connector.Models
{
    /// <summary>
    /// Start transaction input record.
    /// </summary>
    public sealed class StartTransactionInputRecord
    {
        /// <summary>
        /// Gets or sets registration parameters supplied for launched transaction
        /// </summary>
        [MaxLength(1024)]
        public string TransactionRegistrationParameters { get; set; }

        /// <summary>
        /// Gets or sets files to be processed as part of transaction
        /// </summary>
        [MaxLength(131072)]
        public string Files { get; set; }

        /// <summary>
        /// Gets or sets path to directory to be processed as part of transaction
        /// </summary>
        [MaxLength(131072)]
        public string DirectoryPath { get; set; }
    }
}
