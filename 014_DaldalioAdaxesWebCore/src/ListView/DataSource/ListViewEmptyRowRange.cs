/*
 * Row range that holds no rows: it reports every requested row as missing and produces an empty
 * viewport that keeps only the stability flag and the total count.
 */
using System;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Selection;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

internal class ListViewEmptyRowRange : IListViewRowRange
{
	private readonly int countBefore;
	private readonly int countAfter;
	private readonly bool isStable;
	private readonly int? totalCount;

	public int MissingRowCount
	{
		// The anchor row counts too: countBefore 10 and countAfter 20 give 31 missing rows.
		get { return this.countBefore + this.countAfter + 1; }
	}

	public ListViewEmptyRowRange(int countBefore, int countAfter, bool isStable, int? totalCount)
	{
		this.countBefore = countBefore;
		this.countAfter = countAfter;
		this.isStable = isStable;
		this.totalCount = totalCount;
	}

	public ListViewViewport ToViewport(IListViewSelection selection)
	{
		// The selection is not used, since there are no rows to mark.
		return new ListViewViewport(Array.Empty<ListViewRowInfo>(), 0, 0, this.isStable, this.totalCount);
	}
}
