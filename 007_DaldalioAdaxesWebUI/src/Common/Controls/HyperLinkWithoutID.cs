/*
 * A hyperlink that clears its ID once pre-render has run, so it renders with no id attribute.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class HyperLinkWithoutID : HyperLink
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.ID = null;
        }
    }
}
