/*
 * Three group selection modes; AllowUserSelectGroup is 0, the default.
 */
namespace Daldalio.Adaxes.Web.Configuration.Home
{
	#region GroupSelectionType

	public enum GroupSelectionType
	{
		AllowUserSelectGroup,
		ForceUseSpecifiedGroup,
        SelectSelf
	}

	#endregion
}
