using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	/// <summary>
	/// Summary of a selection sent back to the caller.
	/// </summary>
	public class ListViewSelectionStatus
	{
		public int SelectedItemCount { get; set; }

		// Only 1 element: all selected items are of the same type
		public ListItemTypeInfo[] ItemTypes { get; set; }

		// True if all items were selected. False if nothing or only some items were selected
		public bool AllSelected { get; set; }

		/// <summary>
		/// Null when the data provider cannot report a total count.
		/// </summary>
		public int? TotalItemCount { get; set; }

		public object ExtraData { get; set; }
	}
}
