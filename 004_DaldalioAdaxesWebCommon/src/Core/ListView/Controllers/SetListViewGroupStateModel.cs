namespace Daldalio.Adaxes.Web.Common.Core.ListView.Controllers
{
    /// <summary>
    /// Encapsulates parameters of group expanding/collapsing.
    /// </summary>
    public class SetListViewGroupStateModel
    {
        /// <summary>
        /// Null stands for every group, and ToggleGroup then calls ToggleAllGroups rather than
        /// targeting one group.
        /// </summary>
        private int? groupId;
        /// <summary>
        /// True collapses the group or groups, and false expands them.
        /// </summary>
        private bool isCollapsed;

        /// <summary>
        /// Initializes new instance of the <see cref="SetListViewGroupStateModel"/>.
        /// </summary>
        /// <param name="groupId">Identifier of group to collapse or expand.</param>
        /// <param name="isCollapsed">Collapse/expand flag.</param>
        public SetListViewGroupStateModel(int? groupId, bool isCollapsed)
        {
            this.groupId = groupId;
            this.isCollapsed = isCollapsed;
        }

        /// <summary>
        /// Identifier of group to collapse/expand.
        /// </summary>
        public int? GroupId
        {
            get { return groupId; }
        }

        /// <summary>
        /// Collapse/expand flag.
        /// </summary>
        public bool IsCollapsed
        {
            get { return isCollapsed; }
        }
    }
}
