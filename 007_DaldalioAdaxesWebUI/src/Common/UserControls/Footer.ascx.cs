/*
 * Fills the footer panel during init with the configured footer text, resolved through the
 * resource helper and added as an unencoded literal.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
	public partial class Footer : UserControl
	{
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			string content = ConfigurationHelper.GetResourceString(WebInterfaceSection.ReadOnlyInstance.PageFooterHtml);
			if (string.IsNullOrEmpty(content))
			{
				// A non-breaking space gives the panel content when no footer text is configured
				// or the resource resolves to nothing.
				content = "&nbsp;";
			}

			LiteralControl contentLiteral = new LiteralControl(content);
			this.FooterContentPnl.Controls.Add(contentLiteral);
		}
	}
}
