/*
 * Range of rows that reports how many rows are missing and turns into a viewport for a selection.
 */
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Selection;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public interface IListViewRowRange
	{
        int MissingRowCount { get; }
		ListViewViewport ToViewport(IListViewSelection selection);
	}
}
