/*
 * Criteria settings mode: Default is 0, Specific is 1.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public enum CriteriaSettingsMode // WI_CRITERIASETTINGSMODE_ENUM
	{
		Default = 0,
		Specific
	}
}
