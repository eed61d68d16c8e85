namespace Torlatix.Dalladex.Vantage.Connector
{
  /// <summary>
  /// Allows to configure Vantage Dalladex plug-in.
  /// </summary>
  public interface IConfigurable
  {
    /// <summary>
    /// Gets or sets Vantage plug-in configuration.
    /// </summary>
    Torlatix.Dalladex.Vantage.Connector.Models.VantageToolConfiguration Configuration { get; set; }
  }
}
