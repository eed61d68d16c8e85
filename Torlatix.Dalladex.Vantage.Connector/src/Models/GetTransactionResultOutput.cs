/*
 * Result record for fetching a transaction, built either from an error text or from a transaction
 * ID with an optional document ID, file path and file type.
 */
using System;

namespace Torlatix.Dalladex.Vantage.Connector.Models
{
    public class GetTransactionResultOutput : OutputRecordBase
    {
        public string TransactionId { get; }

        public string DocumentId { get; }

        public string FilePath { get; }

        public string FileType { get; }

        public GetTransactionResultOutput(string error)
            : base(false, error)
        {
        }

        public GetTransactionResultOutput(Guid transactionId, Guid? documentId = null, string filePath = null, string fileType = null)
            : base(true, null)
        {
            TransactionId = transactionId.ToString();
            // A null document ID stays null instead of being converted.
            DocumentId = documentId?.ToString();
            FilePath = filePath;
            FileType = fileType;
        }
    }
}
