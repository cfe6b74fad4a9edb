/*
 * Group-by row container that supplies its base class with a GroupByListPair built around the
 * container itself; the group-by column adapter, mode and filter go straight to the base
 * constructor.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

internal class GroupByOnlyRowContainer : GroupByListViewRowContainer
{
	private readonly GroupByListPair lists;

	protected override IListPair Lists
	{
		get { return lists; }
	}

	public GroupByOnlyRowContainer(Columns.IListViewColumnAdapter groupByColumnAdapter, string groupByMode, Filter.ListViewFilterParams filterParams)
		: base(groupByColumnAdapter, groupByMode, filterParams)
	{
		this.lists = new GroupByListPair(this);
	}
}
