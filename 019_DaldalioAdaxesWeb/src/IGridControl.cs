/*
 * Base contract for paged grid views: page index and size, row count, print-view mode, the parent
 * view's name, and reading or setting the visible columns.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web
{
	public interface IGridControl : IViewBase
	{
		int CurrentPageIndex { get; set; }
		int DataRowCount { get; }
		bool ForPrintView { get; set; }
		int PageIndex { get; set; }
		int PageSize { get; set; }
		string ParentViewName { get; }
		bool PersistVisibleColumns { get; }

		ICollection<string> GetVisibleColumns();
		void SetVisibleColumns(ICollection<string> columns);
	}
}
