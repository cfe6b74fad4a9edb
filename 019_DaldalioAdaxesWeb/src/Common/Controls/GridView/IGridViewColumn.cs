/*
 * Describes a grid column and a selection column derived from it. Each column has a name,
 * visibility, a selective flag, a width weight, a title, an export field name and read-only sort
 * field names, and lists the data fields it needs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	public interface IGridViewColumn
	{
		string Name { get; }
		bool Visible { get; set; }
        bool IsSelective { get; set; }
		int WidthWeight { get; set; }
		string Title { get; set; }
		string ExportFieldName { get; }
		ReadOnlyCollection<string> SortFieldNames { get; }

		IList<string> GetRequiredFieldNames();
	}

	#region IGridViewSelectRowColumn

	public interface IGridViewSelectRowColumn : IGridViewColumn
	{
		bool AllRowsSelected { get; }
		ICollection<string> SelectedRowKeys { get; }
		
		void ClearSelection();
	}

	#endregion
}
