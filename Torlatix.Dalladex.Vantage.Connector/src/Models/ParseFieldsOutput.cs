/*
 * Record for one parsed field, holding a name and value tied to a transaction and document, or
 * else only an error text.
 */
namespace Torlatix.Dalladex.Vantage.Connector.Models
{
    public class ParseFieldsOutput : OutputRecordBase
    {
        public string TransactionId { get; }

        /// <summary>
        /// DocumentId has a public setter, unlike the other properties, so it can change after
        /// construction.
        /// </summary>
        public string DocumentId { get; set; }

        public string Name { get; }

        public string Value { get; }

        public ParseFieldsOutput(string error)
            : base(false, error)
        {
        }

        public ParseFieldsOutput(string transactionId, string documentId, string name, string value)
            : base(true, null)
        {
            TransactionId = transactionId;
            DocumentId = documentId;
            Name = name;
            Value = value;
        }
    }
}
