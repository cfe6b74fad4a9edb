/*
 * Serves the home page: on load it selects Home in the main menu and sets the title and navigation
 * panel caption from resources. Whether the page is enabled comes from the Home component of the
 * read-only web interface configuration. If the inherited enablement check throws HttpException,
 * the user is redirected to a preferred page when one exists. Home.css is added to the base style
 * sheets.
 */
using System;
using System.Collections.Generic;
using System.Web;

using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.Common.UserControls;

namespace Daldalio.Adaxes.Web.UI
{
	public class DefaultPage : PageBase
	{
		protected SimpleNavigationPanel NavPanel;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Master.SelectedMainMenuItem = MainMenuItemType.Home;
			Title = global::Resources.Strings.WelcomeAdaxes;
			NavPanel.Name = global::Resources.Strings.Home;
		}

		/// <summary>
		/// If <see cref="ComponentElement.Enabled"/> is <c>true</c> for
		/// <see cref="WebInterfaceSection.HomeComponent"/>, then <c>true</c>,
		/// otherwise <c>false</c>.
		/// </summary>
		protected override bool IsPageComponentEnabled
		{
			get
			{
                return ((ComponentElement)WebInterfaceSection.ReadOnlyInstance.HomeComponent).Enabled;
			}
		}

		protected override void EnsurePageComponentIsEnabled()
		{
			try
			{
				base.EnsurePageComponentIsEnabled();
			}
			catch (HttpException)
			{
				// A null result means there is no page to redirect to, so the bare throw rethrows
				// the original exception and keeps its stack trace.
				string redirectPageUrl = PageUrl.GetPreferredPageForRedirection(null, HttpContextImpl.GetCurrent(Context));
				if (redirectPageUrl != null)
				{
					Response.Redirect(redirectPageUrl);
					return;
				}
				throw;
			}
		}

        protected override void BuildRequiredCssFilesCollection(System.Collections.Generic.ICollection<string> files)
        {
            if (files == null)
            {
                throw new ArgumentNullException("files");
            }

            base.BuildRequiredCssFilesCollection(files);
            files.Add("Home.css");
        }

        public new Skeleton Master
        {
            get
            {
                // This is a direct cast, so it throws InvalidCastException if the page's master is
                // not a Skeleton.
                return (Skeleton)base.Master;
            }
        }
	}
}
