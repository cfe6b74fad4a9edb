/*
 * How a target object is chosen: Select 0, CurrentUser 1, Specific 2.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils
{
	public enum TargetObjectSelectionType // WI_TARGETOBJECTSELECTIONTYPE_ENUM
	{
		Select = 0,
		CurrentUser,
		Specific,
	}
}
