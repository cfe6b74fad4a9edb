/*
 * How a list view position is given: by index, item ID or group ID.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Anchors
{
	public enum ListViewAnchorType
	{
		Index,
		ItemId,
		GroupId
	}
}
