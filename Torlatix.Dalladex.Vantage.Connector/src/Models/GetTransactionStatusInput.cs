using System.ComponentModel.DataAnnotations;

namespace Torlatix.Dalladex.Vantage.Connector.Models
{
  /// <summary>
  /// Vantage plug-in for Dalladex input record.
  /// </summary>
  public class GetTransactionStatusInput
  {
    /// <summary>
    /// Transaction identifier.
    /// </summary>
    [MaxLength(256)]
    public string TransactionId { get; set; }
  }
}
