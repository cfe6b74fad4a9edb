/*
 * Decides whether a Web interface configuration may be used on the current computer and by a given
 * user. The computer check accepts either server access-control settings or a whole configuration.
 * The user check returns a bool from account info, while EnsureIsAvailableForUser returns nothing
 * and works from a principal.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface IWebUIConfigurationAvailabilityChecker
	{
		bool IsAvailableOnCurrentComputer(
			SettingsWithReferencedObjects<Models.WebApp.WebInterfaceConfiguration.Common.AccessControlForServersSettingsDto> accessControl);

		bool IsAvailableForUser(
			AccountInfo accountInfo,
			SettingsWithReferencedObjects<Models.WebApp.WebInterfaceConfiguration.Common.AccessControlSettingsDto> accessControl);

		bool IsAvailableOnCurrentComputer(
			WebInterfaceConfigurationBase configuration);

		void EnsureIsAvailableForUser(
			IUserPrincipal userPrincipal,
			Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfigurationBase configuration);
	}
}
