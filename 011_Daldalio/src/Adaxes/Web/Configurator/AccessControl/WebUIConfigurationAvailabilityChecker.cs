using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Configurator.AccessControl;

/// <summary>
/// Represents a checker for determining whether an Adaxes Web Interface configuration is available
/// on current computer and for specified user.
/// </summary>
/// <remarks>
/// Returns <c>true</c> always.
/// </remarks>
[ServiceRegistration(typeof(IWebUIConfigurationAvailabilityChecker))]
public class WebUIConfigurationAvailabilityChecker : IWebUIConfigurationAvailabilityChecker
{
    /// <summary>
    /// Both availability checks return true regardless of the settings given.
    /// </summary>
    public bool IsAvailableOnCurrentComputer(SettingsWithReferencedObjects<Models.WebApp.WebInterfaceConfiguration.Common.AccessControlForServersSettingsDto> accessControl)
    {
        return true;
    }

    public bool IsAvailableForUser(AccountInfo accountInfo, SettingsWithReferencedObjects<Models.WebApp.WebInterfaceConfiguration.Common.AccessControlSettingsDto> accessControl)
    {
        // The arguments are still checked for null even though the result never depends on them.
        ExceptionHelper.ThrowIfNull(accountInfo, nameof(accountInfo));
        ExceptionHelper.ThrowIfNull(accessControl, nameof(accessControl));
        return true;
    }

    public bool IsAvailableOnCurrentComputer(WebInterfaceConfigurationBase configuration)
    {
        return true;
    }

    /// <summary>
    /// Returns without throwing for any user and configuration.
    /// </summary>
    public void EnsureIsAvailableForUser(IUserPrincipal userPrincipal, WebInterfaceConfigurationBase configuration)
    {
    }
}
