/*
 * Status record for a transaction, built either from an error text alone or from an ID, a status
 * and an optional review link.
 */
using System.ComponentModel.DataAnnotations;

namespace Torlatix.Dalladex.Vantage.Connector.Models
{
    public class GetTransactionStatusOutput : OutputRecordBase
    {
        [MaxLength(256)]
        public string TransactionId { get; set; }

        [MaxLength(256)]
        public string Status { get; set; }

        [MaxLength(2048)]
        public string ManualReviewLink { get; set; }

        public GetTransactionStatusOutput(string error)
            : base(false, error)
        {
        }

        /// <summary>
        /// This constructor passes transactionErrorMessage to the base as its error text, so a
        /// successful record can still carry an error message.
        /// </summary>
        public GetTransactionStatusOutput(string transactionId, string status, string manualReviewLink = null, string transactionErrorMessage = null)
            : base(true, transactionErrorMessage)
        {
            TransactionId = transactionId;
            Status = status;
            ManualReviewLink = manualReviewLink;
        }
    }
}
