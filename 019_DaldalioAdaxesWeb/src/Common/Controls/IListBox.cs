/*
 * List box contract with columns and items, grouping and sorting by named fields, a sort
 * direction, header and icon switches, and multiple selection.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IListBox

	public interface IListBox : IWebControl
	{
		string GroupBy { get; set; }
		string SortBy { get; set; }
		bool ShowHeader { get; set; }
		bool ShowIcons { get; set; }

		IList<ListBoxColumn> Columns { get; }
		IList<ListBoxItem> Items { get; }

		System.Web.UI.WebControls.SortDirection SortingMode { get; set; }
		bool AllowMultipleSelection { get; set; }
	}

	#endregion
}
