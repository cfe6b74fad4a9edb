/*
 * Page bar panel that binds a list of page bar data items.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
	#region IGridViewPageBarPanel

	public interface IGridViewPageBarPanel : IGridViewChildPanel
	{
		void BindDataItems(IList<PageBarDataItem> dataSource);
	}

	#endregion
}
