/*
 * Image that clears its ID in PreRender, after the base handler runs.
 */
using System;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Controls
{
	public class ImageWithoutID : Image
	{
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			this.ID = null;
		}
	}
}
