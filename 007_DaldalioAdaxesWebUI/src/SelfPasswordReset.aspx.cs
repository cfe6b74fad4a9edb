/*
 * Self password reset page shown in the simple master page, available only while the password
 * self-service component is enabled. Init hides the header links, hides the navigation panel on
 * small screens through a CSS class and marks the reset form as online. Localization sets both the
 * window title and the master's welcome text to the reset title.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.PasswordSelfService.UserControls;
using Daldalio.Adaxes.Web.UI.PasswordSelfService;

namespace Daldalio.Adaxes.Web.UI
{
	public class SelfPasswordReset : PageBase
	{
		protected SelfPasswordResetFormView MCtrl;

		#region Protected methods

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			Master.HeaderLinksVisible = false;
            // The leading space keeps the new class separate from the existing ones, so a CssClass
            // of nav becomes nav hide-sm.
            Master.NavigationPanel.CssClass += " hide-sm";
			MCtrl.IsOffline = false;
		}

		protected override bool IsPageComponentEnabled
		{
			get
			{
				return WebInterfaceSection.ReadOnlyInstance.PasswordSelfServiceComponent.Enabled;
			}
		}

		protected override void BuildRequiredCssFilesCollection(
			ICollection<string> files)
		{
			if (files == null)
			{
				throw new ArgumentNullException("files");
			}

			base.BuildRequiredCssFilesCollection(files);

			files.Add("SelfPasswordResetPage.css");
		}

		protected override void InitLocalizationResources()
		{
			base.InitLocalizationResources();
			Title = String.Format(CultureInfo.CurrentCulture, global::Resources.Strings.TitleTemplate,
				global::Resources.PasswordSelfServiceStrings.SelfPasswordResetTitle);
			// The same resource text fills the template for the title and is used bare as the
			// welcome message.
			Master.WelcomeMessage = global::Resources.PasswordSelfServiceStrings.SelfPasswordResetTitle;
		}

		public new SimpleMasterPage Master
		{
			get { return (SimpleMasterPage)base.Master; }
		}
		#endregion

	}
}
