/*
 * Declares a user control class whose only members are two protected rollup button fields.
 */
using System.Web.UI;
using Daldalio.Adaxes.Web.UI.Controls;

namespace Daldalio.Adaxes.Web.UI.UserControls.Reports
{
	public class ReportsSubmenu : UserControl
	{
		protected RollupButton BrowseRollupButton;
		protected RollupButton RollupButton1;
	}
}
