/*
 * Set of selected item IDs with an int Usn. Select and unselect work against a row container, and
 * Select returns Success, Expired or NotReady; the set can also be replaced, cleared, pruned by ID
 * or checked for membership.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	public interface IListViewSelection
	{
		int Usn { get; }
		ListViewSelectionStatus GetStatus(IListViewRowContainer rowContainer);
		int[] GetAll();
		bool IsEmpty();
		bool Contains(int itemId);
		int ContainsCount(int[] itemIds);
		ListViewSelectItemResult Select(ListViewSelectItemCriteria criteria, bool unselectOther, IListViewRowContainer rowContainer);
		void Replace(IList<int> ids);
		void Unselect(ListViewAnchor[] items, IListViewRowContainer rowContainer);
		void Clear();
		void Remove(int[] itemIds);
	}
}
