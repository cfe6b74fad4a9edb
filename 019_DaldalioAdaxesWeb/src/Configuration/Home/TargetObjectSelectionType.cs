/*
 * Three target object selection modes; AllowUserSelectObject is 0, the default.
 */
namespace Daldalio.Adaxes.Web.Configuration.Home
{
	#region TargetObjectSelectionType

	public enum TargetObjectSelectionType
	{
		AllowUserSelectObject,
        SelectSelf,
		SelectSpecificObject
	}

	#endregion
}
