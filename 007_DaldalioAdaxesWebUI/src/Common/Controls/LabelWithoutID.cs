/*
 * A label that renders without an id attribute and can be hidden on the client with an inline
 * display:none style.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class LabelWithoutID : Label
    {
        /// <summary>
        /// Reads as visible unless the inline display style is exactly "none". Setting true removes
        /// the display entry entirely, discarding any other display value. The label is still
        /// rendered either way.
        /// </summary>
        public bool ClientVisible
        {
            get
            {
                return Style[HtmlTextWriterStyle.Display] != "none";
            }
            set
            {
                if (value)
                {
                    Style.Remove(HtmlTextWriterStyle.Display);
                }
                else
                {
                    Style[HtmlTextWriterStyle.Display] = "none";
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            this.ID = null;
        }
    }
}
