/*
 * Content panel for the non-empty case; it binds row data items and exposes its paging panel.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region IGridViewNonEmptyContentPanel

	public interface IGridViewNonEmptyContentPanel : IGridViewChildPanel
	{
		IGridViewPagingPanel PagingPanel { get; }

		void BindDataRows(IEnumerable<GridViewRowDataItem> dataSource);
	}

	#endregion
}
