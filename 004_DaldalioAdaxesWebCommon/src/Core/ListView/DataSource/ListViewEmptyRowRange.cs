/*
 * Stands for a requested row range that the container cannot serve yet: it reports how many rows
 * are missing and turns into a viewport with no rows, carrying only the stored stability and
 * emptiness flags.
 */
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core.ListView.State;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	internal class ListViewEmptyRowRange : IListViewRowRange
	{
		private int countBefore;
		private int countAfter;
		private bool isStable;
		private bool isEmpty;

		public ListViewEmptyRowRange(int countBefore, int countAfter, bool isStable, bool isEmpty)
		{
			this.countBefore = countBefore;
			this.countAfter = countAfter;
			this.isStable = isStable;
			this.isEmpty = isEmpty;
		}

		public int MissingRowCount
		{
			get
			{
				// Example: 10 rows before and 5 after give 16 missing rows.
				return countBefore + countAfter + 1;
			}
		}

		public ListViewViewport ToViewport(IListViewSelection selection)
		{
			return new ListViewViewport(new ListViewRowInfo[0], 0, 0, isStable, isEmpty);
		}
	}
}
