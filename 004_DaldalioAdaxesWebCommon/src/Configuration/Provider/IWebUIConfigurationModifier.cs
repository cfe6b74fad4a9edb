namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
  using Directory;

  public interface IWebUIConfigurationModifier
  {
    /// <summary>
    /// Gets the identifier.
    /// </summary>
    string Id { get; }

    /// <summary>
    /// Modifiers presumably apply by priority; the order is defined by the caller.
    /// </summary>
    int Priority { get; }

    IDirectoryChangesTracker GetChangesTracker();

    /// <summary>
    /// Modifies the configuration.
    /// </summary>
    /// <param name="configuration">The configuration.</param>
    void ModifyConfiguration(WebUIConfiguration configuration);
  }
}
