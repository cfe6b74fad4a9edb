/*
 * A panel that clears its own ID once base pre-render has run.
 */
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
	public class PanelWithoutID: Panel
	{
		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);

			ID = null;
		}
	}
}
