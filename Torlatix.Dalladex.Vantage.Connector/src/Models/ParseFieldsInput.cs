using System.ComponentModel.DataAnnotations;

namespace Torlatix.Dalladex.Vantage.Connector.Models
{
  /// <summary>
  /// Vantage plug-in for Dalladex input record.
  /// </summary>
  public class ParseFieldsInput
  {
    /// <summary>
    /// Path to file.
    /// </summary>
    public string FilePath { get; set; }
  }
}
