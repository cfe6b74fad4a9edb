/*
 * Internal row container that also groups rows by a column adapter, with collapse toggles for one
 * group or all groups, group names by ID, and the item IDs of a group.
 */
using Daldalio.Adaxes.Web.Core.ListView.Columns;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
    internal interface IListViewRowGroupableContainer : IListViewRowContainer
    {
        IListViewColumnAdapter GroupByColumnAdapter { get; }
        void ToggleGroup(int groupId, bool isCollapsed);
        void ToggleAllGroups(bool isCollapsed);
        string[] GetGroups(int[] groupIds);
        int[] GetGroupItemIds(int groupId);
    }
}
