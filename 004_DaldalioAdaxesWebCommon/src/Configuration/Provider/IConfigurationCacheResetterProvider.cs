namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
  /// <summary>
  /// Which Init method runs depends on whether the code runs on the server or on a client.
  /// </summary>
  public interface IConfigurationCacheResetterProvider
  {
    /// <summary>
    /// Initializes provider on Adaxes server side.
    /// </summary>
    void InitServer();

    /// <summary>
    /// Initializes provider on Adaxes client side.
    /// </summary>
    void InitClient();

    /// <summary>
    /// Gets instance of configuration cache resetter.
    /// </summary>
    /// <returns>Instance of configuration cache resetter.</returns>
    IConfigurationCacheResetter GetInstance();
  }
}
