namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
  /// <summary>
    /// Resets configuration cache.
    /// </summary>
  public interface IConfigurationCacheResetter
  {
    /// <summary>
    /// Resets configuration cache.
    /// </summary>
    void Reset();
  }
}
