/*
 * Execution log expand modes; the first three are implicitly 0 to 2, then come explicit 3 and 4.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	public enum ExecutionLogExpandMode // WI_EXECUTIONLOGEXPANDMODE_ENUM
	{
		Always,
		ErrorOrWarning,
		Never,
		ExpandLastOperation = 3,
		PreviewPane = 4
	}
}
