using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

/// <summary>
/// Provides context used in methods for getting configurations of the Web interface application.
/// </summary>
public class GetConfigurationContext
{
    readonly IDirectoryObjectProvider directoryObjectProvider;
    readonly Func<WebInterfaceConfigurationDtoBase, WebInterfaceConfigurationBase> configurationFactory;
    readonly TimeSpan checkCachePeriod;

    /// <summary>
    /// Inits a new instance of <see cref="GetConfigurationContext"/>.
    /// </summary>
    /// <param name="directoryObjectProvider">Current directory object provider.</param>
    /// <param name="configurationFactory">Factory method to create configuration instances.</param>
    /// <param name="checkCachePeriod">Time period to check if cached configuration is still up to date.</param>
    public GetConfigurationContext(IDirectoryObjectProvider directoryObjectProvider, Func<WebInterfaceConfigurationDtoBase, WebInterfaceConfigurationBase> configurationFactory, TimeSpan checkCachePeriod)
    {
        // Both dependencies are required, since every get-configuration call uses them.
        if (directoryObjectProvider == null)
            throw new ArgumentNullException(nameof(directoryObjectProvider));
        if (configurationFactory == null)
            throw new ArgumentNullException(nameof(configurationFactory));

        this.directoryObjectProvider = directoryObjectProvider;
        this.configurationFactory = configurationFactory;
        // The period is stored without checks, so zero or negative values pass through to the
        // cache logic unchanged.
        this.checkCachePeriod = checkCachePeriod;
    }

    /// <summary>
    /// Factory method to create configuration instances.
    /// </summary>
    public Func<WebInterfaceConfigurationDtoBase, WebInterfaceConfigurationBase> ConfigurationFactory => configurationFactory;

    /// <summary>
    /// Provider of objects in directory.
    /// </summary>
    public IDirectoryObjectProvider DirectoryObjectProvider => directoryObjectProvider;

    /// <summary>
    /// Time period to check if cached configuration is still up to date.
    /// </summary>
    public TimeSpan CheckCachePeriod => checkCachePeriod;
}
