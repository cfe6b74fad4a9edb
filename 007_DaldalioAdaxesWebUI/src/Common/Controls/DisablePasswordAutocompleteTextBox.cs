using System;
using System.Text.RegularExpressions;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.Common.Controls
{
    /// <summary>
    /// Password field that is never shown and is rendered only for Safari, presumably to absorb the
    /// browser's password autofill.
    /// </summary>
    public class DisablePasswordAutocompleteTextBox : TextBox
    {
        public override System.Web.UI.WebControls.TextBoxMode TextMode
        {
            get
            {
                return System.Web.UI.WebControls.TextBoxMode.Password;
            }
            // The mode is fixed to Password, so any attempt to assign a mode throws.
            set
            {
                //Should not allow change the mode from Password
                throw new NotSupportedException();
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            bool shouldRender = false;
            string browser = Page.Request.Browser.Browser;
            if (StringComparer.OrdinalIgnoreCase.Equals(browser, "AppleMAC-Safari"))
            {
                string userAgent = Page.Request.UserAgent;
                // Plain substring test for "OPR"; an empty user agent counts as Safari.
                if (string.IsNullOrEmpty(userAgent) || !Regex.IsMatch(userAgent, "OPR"))
                {
                    //The field is rendered for Safari only.
                    //Opera is also detected as Safari, it is recognized by "OPR" in the user agent.
                    shouldRender = true;
                }            
            }

            // Set on every request before rendering, so any Visible value assigned earlier is
            // overridden here.
            Visible = shouldRender;

            //The field is never displayed
            Style.Add("display", "none");
            base.OnPreRender(e);
        }
    }
}
