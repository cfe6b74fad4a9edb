/*
 * Contract for deciding whether a Web interface configuration, or its access control settings,
 * applies on the current computer and to a given user.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    public interface IWebUIConfigurationAvailabilityChecker
    {
        bool IsAvailableOnCurrentComputer(AccessControlSettingsDto accessControl);

        bool IsAvailableForUser(AccountInfo accountInfo, AccessControlSettingsDto accessControl);

        /// <summary>
        /// Overload taking the whole configuration instead of only its access control settings.
        /// </summary>
        bool IsAvailableOnCurrentComputer(WebInterfaceConfigurationBase configuration);

        /// <summary>
        /// Unlike the other checks, this returns nothing, so its outcome is not reported through a
        /// return value.
        /// </summary>
        void EnsureIsAvailableForUser(IUserPrincipal userPrincipal, WebInterfaceConfigurationBase configuration);
    }
}
