/*
 * Print-layout master page that hands its result viewer and update panel to the base page for
 * operation results and hides the footer's set-as-start-page link.
 */
using System;

using Daldalio.Adaxes.Web.UI.Core;
using Daldalio.Adaxes.Web.UI.UserControls;

namespace Daldalio.Adaxes.Web.UI
{
	public partial class Print : BaseMasterPage
	{
		protected override OperationResultViewer OperationResultViewer
		{
			get { return this.ORViewer; }
		}

		protected override System.Web.UI.UpdatePanel OperationResultUpdatePanel
		{
			get { return this.InfoMessageUpdatePanel; }
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			this.Footer.DisplaySetAsStartPageLink = false;
		}
	}
}
