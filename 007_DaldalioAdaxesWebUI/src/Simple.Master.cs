/*
 * Minimal master page that supplies its result viewer and update panel to the base class for
 * showing operation results and hides the footer's set-as-start-page link. It also fills the
 * welcome label with the product name and version and points the help link at the help index.
 */
using System;
using System.Globalization;

using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.UserControls;

namespace Daldalio.Adaxes.Web.UI
{
	public partial class Simple : BaseMasterPage
	{
		protected override OperationResultViewer OperationResultViewer
		{
			get { return this.ORViewer; }
		}

		protected override System.Web.UI.UpdatePanel OperationResultUpdatePanel
		{
			get { return this.ORPanel; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			this.Footer.DisplaySetAsStartPageLink = false;
			this.WelcomeLabel.Text = String.Format(
				CultureInfo.CurrentCulture,
				Resources.Strings.WelcomeTemplate,
				AdaxesEnvironment.GetProductNameAndVersion(true, false));
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.HelpLink.NavigateUrl = "~/Help/default.htm";
		}
	}
}
