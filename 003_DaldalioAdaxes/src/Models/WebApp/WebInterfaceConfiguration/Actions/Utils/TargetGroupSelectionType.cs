/*
 * How a target group is chosen: Select is 0, Specific is 1.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils
{
	public enum TargetGroupSelectionType // WI_TARGETGROUPSELECTIONTYPE_ENUM
	{
		Select = 0,
		Specific,
	}
}
