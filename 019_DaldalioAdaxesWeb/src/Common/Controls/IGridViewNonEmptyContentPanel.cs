using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	/// <summary>
	/// Represents panel that <see cref="IGridView"/> displays when at least one row of grid view rows is present.
	/// </summary>
	public interface IGridViewNonEmptyContentPanel : IGridViewChildPanel
	{
        /// <summary>
        /// Gets the panel displayed for paging mode.
        /// </summary>
        IGridViewPagingPanel PagingPanel { get; }

        /// <summary>
        /// Binds rows data to the grid view.
        /// </summary>
        /// <param name="dataSource"> A collection of <see cref="GridViewRowDataItem"/> objects.</param>
        void BindDataRows(IEnumerable<GridViewRowDataItem> dataSource);
	}   
}
