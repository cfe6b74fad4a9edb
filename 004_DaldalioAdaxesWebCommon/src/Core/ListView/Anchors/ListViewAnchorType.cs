/*
 * Names how a list-view anchor locates a row: index, item ID or group ID.
 */
namespace Daldalio.Adaxes.Web.Common.Core.ListView.Anchors
{
    public enum ListViewAnchorType
    {
        Index = 0,
        ItemId = 1,
        GroupId = 2,
    }
}
