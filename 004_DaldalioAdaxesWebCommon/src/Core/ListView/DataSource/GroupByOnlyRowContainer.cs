/*
 * Builds a group-by row container whose row lists come from a single GroupByListPair built over
 * the container itself, and passes the grouping column adapter, the group mode and the filter on
 * to the base class.
 */
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Core.ListView.State;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	internal class GroupByOnlyRowContainer : GroupByListViewRowContainer
	{
		private readonly GroupByListPair lists;
		public GroupByOnlyRowContainer(IListViewColumnAdapter groupByColumnAdapter, string groupByMode, ListViewFilterParams filterParams)
			: base(groupByColumnAdapter, groupByMode, filterParams)
		{
			this.lists = new GroupByListPair(this);
		}

		protected override ListViewRowContainer.IListPair Lists
		{
			get
			{
				return lists;
			}
		}
	}
}
