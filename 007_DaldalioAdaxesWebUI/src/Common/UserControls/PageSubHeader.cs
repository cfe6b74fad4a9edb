/*
 * Shows configured sub-header HTML in a literal when sign-in options supply it, and otherwise
 * leaves the literal untouched.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
    public class PageSubHeader : UserControl
    {
        protected Literal pageSubHeaderLiteral;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            
            var html = ConfigurationHelper.GetResourceString(
                WebInterfaceSection.ReadOnlyInstance.SignInOptions.PageSubHeaderHtml);
            // An empty or missing resource leaves the literal in its markup-defined state.
            if (string.IsNullOrEmpty(html))
            {
                return;
            }
            
            // The HTML is assigned as literal text, so markup in the configured value is rendered
            // as given.
            this.pageSubHeaderLiteral.Text = html;
            this.pageSubHeaderLiteral.Visible = true;
        }
    }
}
