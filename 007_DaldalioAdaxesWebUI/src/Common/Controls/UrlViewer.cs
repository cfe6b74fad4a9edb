using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Globalization;
using System.ComponentModel;

using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    public class UrlViewer : Panel
    {
        /// <summary>
        /// With the default of 15, display text longer than 30 characters is shortened.
        /// </summary>
        private const int halfMaxTextLengthDefaultValue = 15;

        private HyperLink link;

        protected override void CreateChildControls()
        {
            Controls.Add(new LiteralControl("<nobr>"));
            var goImage = new Image();
            goImage.ImageUrl = CommonImages.BuildImageUrl("globe.png");
            goImage.Width = new Unit(13, UnitType.Pixel);
            goImage.Height = new Unit(13, UnitType.Pixel);
            goImage.Style[HtmlTextWriterStyle.MarginRight] = "5px";
            goImage.Style[HtmlTextWriterStyle.VerticalAlign] = "middle";
            goImage.AlternateText = global::Resources.Strings.HomePageIconAlt;
            Controls.Add(goImage);
            link = new HyperLink();
            Controls.Add(link);
            Controls.Add(new LiteralControl("</nobr>"));
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The link field is created in CreateChildControls, so child controls are ensured
            // before the link is filled.
            EnsureChildControls();

            if (String.IsNullOrEmpty(Url))
            {
                Visible = false;
                return;
            }

            string fullUrl = Url;
            string trimmedUrl = HttpUtility.HtmlEncode(fullUrl);
            // The length check applies to the HTML-encoded text. For example, with 40 encoded
            // characters and a half length of 15, the link shows the first 15 characters, "...",
            // and the last 15, which is 33 characters in total.
            if (trimmedUrl.Length > HalfMaxTextLength * 2)
            {
                trimmedUrl = trimmedUrl.Substring(0, HalfMaxTextLength) + "..." + 
                    trimmedUrl.Substring(trimmedUrl.Length - HalfMaxTextLength);
            }
            link.Text = trimmedUrl;

            if (!fullUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && 
                !fullUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                fullUrl = "http://" + fullUrl;
            }
            link.NavigateUrl = fullUrl;
            link.Target = "blank";
            // The tooltip is built from a localized template filled with the final address, using
            // the current culture.
            link.ToolTip = String.Format(CultureInfo.CurrentCulture, 
                global::Resources.CommonStrings.GoToTemplate, fullUrl);
        }

        [DefaultValue("")]
        public string Url
        {
            get
            {
                // Reads as an empty string when never set, which hides the control at prerender.
                object value = ViewState["Url"];
                return value == null ? String.Empty : (String)value;
            }
            set { ViewState["Url"] = value; }
        }

        [DefaultValue(halfMaxTextLengthDefaultValue)]
        public int HalfMaxTextLength
        {
            get
            {
                object value = ViewState["HalfMaxTextLength"];
                return value == null ? halfMaxTextLengthDefaultValue : (int)value;
            }
            set
            {
                // Values below 1 are rejected, so the shortened text always keeps at least one
                // character on each side of the ellipsis.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                ViewState["HalfMaxTextLength"] = value;
            }
        }
    }
}
