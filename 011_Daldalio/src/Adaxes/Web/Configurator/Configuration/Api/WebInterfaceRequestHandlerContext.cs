/*
 * Bundles the logger and directory object provider shared by Web Interface configuration request
 * handlers, plus a helper that fetches the well-known Web Interface configuration container. Both
 * dependencies are checked for null at construction and then exposed read-only.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;


namespace Daldalio.Adaxes.Web.Configurator.Configuration.Api;

/// <summary>
/// Context for Web Interface configuration request handlers
/// </summary>
[ServiceRegistration]
public class WebInterfaceRequestHandlerContext
{
    /// <inheritdoc />
    public WebInterfaceRequestHandlerContext(ILogger logger, IDirectoryObjectProvider objectProvider)
    {
        // Rejecting null here means the Logger and ObjectProvider properties never return null.
        ExceptionHelper.ThrowIfNull(logger, nameof(logger));
        ExceptionHelper.ThrowIfNull(objectProvider, nameof(objectProvider));

        this.logger = logger;
        this.objectProvider = objectProvider;
    }

    /// <summary>
    /// Logger
    /// </summary>
    public ILogger Logger => this.logger;

    /// <summary>
    /// Directory object provider
    /// </summary>
    public IDirectoryObjectProvider ObjectProvider => this.objectProvider;

    /// <summary>
    /// Web Interface configuration container
    /// </summary>
    public Task<IWebInterfaceConfigurationDirectoryContainer> GetConfigurationContainer()
    {
        // No caching happens here; each call asks the provider again and returns its task for the
        // caller to await.
        return objectProvider.GetWellKnownObjectAsync<IWebInterfaceConfigurationDirectoryContainer>(
            WellKnownDirectoryObject.WebUIConfigurationContainer);
    }

    private readonly ILogger logger;
    private readonly IDirectoryObjectProvider objectProvider;
}
