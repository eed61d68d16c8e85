using System;
using System.ComponentModel.DataAnnotations;

namespace Torlatix.Dalladex.Vantage.Connector.Models
{
    /// <summary>
    /// Model for a start transaction output.
    /// </summary>
    public sealed class StartTransactionOutputRecord : OutputRecordBase
    {
        /// <summary>
        /// Gets the transaction ID.
        /// </summary>
        [MaxLength(255)]
        public string TransactionId { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartTransactionOutputRecord"/> class.
        /// </summary>
        /// <param name="transactionId">The transaction ID.</param>
        public StartTransactionOutputRecord(Guid transactionId)
            : base(true, null)
        {
            // The default Guid format is 32 hex digits plus 4 hyphens, so 36 characters, well
            // within the 255-character limit. The error constructor leaves this null.
            TransactionId = transactionId.ToString();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StartTransactionOutputRecord"/> class.
        /// </summary>
        /// <param name="error">The error message.</param>
        public StartTransactionOutputRecord(string error)
            : base(false, error)
        {
        }
    }
}
