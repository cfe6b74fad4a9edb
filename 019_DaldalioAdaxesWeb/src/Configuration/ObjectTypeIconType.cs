/*
 * Icon variants per object type, numbered 0 to 5 in declaration order.
 */
namespace Daldalio.Adaxes.Web.Configuration
{
	#region ObjectTypeIconType enum

	public enum ObjectTypeIconType
	{
		Small,
		SmallBusy,
		SmallDisabled,
		Big,
		BigDisabled,
		Create
	}

	#endregion
}
