namespace Torlatix.Dalladex.Vantage.Connector.Models
{
  /// <summary>
  /// Vantage plug-in for Dalladex input.
  /// </summary>
  public class GetTransactionResultInput
  {
    /// <summary>
    /// Transaction identifier.
    /// </summary>
    public string TransactionId { get; set; }

    /// <summary>
    /// Path to save JSON set.
    /// </summary>
    public string OutputPath { get; set; }
  }
}
