/*
 * Renders a Web Forms image without an id attribute by clearing its ID during pre-render.
 */
using System;
using System.Web.UI.WebControls;

using Image = System.Web.UI.WebControls.Image;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class ImageWithoutID : Image
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Cleared after the base call, so PreRender handlers still see the ID.
            ID = null;
        }
    }
}
