/*
 * Navigation panel that shows a name. When HideBrowseDirectoryControls is called, the browse panel
 * is removed and the name panel gets the "last" CSS class.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Resources;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
	public partial class SimpleNavigationPanel : NavigationPanelBase
	{
		protected override void HideBrowseDirectoryControls()
		{
			BrowsePanel.Visible = false;
			NamePanel.CssClass = HtmlUtils.AddCssClass(NamePanel.CssClass, "last");
		}

		public string Name
		{
			get { return NameLabel.Text; }
			set { NameLabel.Text = value; }
		}
	}
}
