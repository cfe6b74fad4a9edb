/*
 * Configuration lookups: change trackers for custom commands and for security roles, plus custom
 * command info, optionally limited to enabled commands.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration
{
	public interface IAdaxesConfigurationQueries
	{
		IDirectoryChangesTracker GetCustomCommandsChangesTracker();

		ICustomCommandInfo[] GetCustomCommandsInfo(bool onlyEnabledCommands);

		IDirectoryChangesTracker GetSecurityRolesChangesTracker();
	}
}
