/*
 * When the execution log is shown; values 0 to 3, with ShowForCurrentUser last.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{

	public enum ExecutionLogDisplayMode // WI_EXECUTIONLOGDISPLAYMODE_ENUM
	{
		Always,
		ErrorOrWarning,
		Never,
		ShowForCurrentUser = 3
	}
}
