using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    /// <summary>
    /// Represents pages bar panel for paging mode using nested into <see cref="IGridViewContentPanel"/>.
    /// </summary>
	public interface IGridViewPageBarPanel : IGridViewChildPanel
	{
        /// <summary>
        /// Binds a collection of <see cref="PageBarDataItem"/> objects to the view.
        /// </summary>
        void BindDataItems(IList<PageBarDataItem> dataSource);
	}
}
