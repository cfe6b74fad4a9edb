/*
 * Tab control with an ordered list of tab pages, the selected page index and a tab strip
 * visibility flag.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region ITabControl

	public interface ITabControl : IWebControl
	{
		IList<ITabPage> TabPages { get; }
		int SelectedPageIndex { get; set; }
		bool ShowTabsPanel { get; set; }
	}

	#endregion
}
