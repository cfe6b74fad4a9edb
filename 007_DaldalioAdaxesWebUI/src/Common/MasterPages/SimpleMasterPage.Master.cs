/*
 * Master page that provides a logo, welcome label, help menu, navigation panel and an
 * operation-result area. The base master page reaches its manager, result viewer and result update
 * panel through the three overridden properties. Content pages such as the password reset and
 * sign-in pages set the welcome text, hide the header links and restyle the navigation panel
 * through the public properties.
 */
using System;
using System.Web.UI.HtmlControls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.MasterPages
{
	public class SimpleMasterPage : BaseMasterPage
	{
		protected HtmlForm MainForm;
		protected System.Web.UI.ScriptManager SManager;
		protected BaseMasterManager MasterManager;
		protected System.Web.UI.WebControls.Image LogoImg;
		protected Panel NavPanel;
		protected LabelWithoutID WelcomeLabel;
		protected HelpAndSupportMenu HAndSMenu;
		protected System.Web.UI.UpdatePanel ORPanel;
		protected OperationResultViewer ORViewer;
		protected System.Web.UI.WebControls.ContentPlaceHolder Content;
		protected Footer Footer;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Logo visibility comes from the branding settings of the read-only web interface
			// configuration.
			this.LogoImg.Visible = WebInterfaceSection.ReadOnlyInstance.BrandableUIElement.DisplayLogo;
		}

		protected override BaseMasterManager MasterPageManager
		{
			get { return this.MasterManager; }
		}

		protected override OperationResultViewer OperationResultViewer
		{
			get { return this.ORViewer; }
		}

		protected override System.Web.UI.UpdatePanel OperationResultUpdatePanel
		{
			get { return this.ORPanel; }
		}

		public String WelcomeMessage
		{
			get { return this.WelcomeLabel.Text; }
			set { this.WelcomeLabel.Text = value; }
		}

		public Boolean HeaderLinksVisible
		{
			get { return this.HAndSMenu.Visible; }
			set { this.HAndSMenu.Visible = value; }
		}

		/// <summary>
		/// Only a getter is provided, so content pages can change the panel's properties but cannot
		/// replace the panel.
		/// </summary>
		public Panel NavigationPanel
		{
			get { return this.NavPanel; }
		}
	}
}
