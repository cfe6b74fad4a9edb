/*
 * Page showing the self password reset form in offline mode inside a simple master page. Its
 * availability follows the password self-service component setting, and it adds the reset page's
 * stylesheet to the base set. During init it changes the master's header and navigation panel and
 * flags the form as offline. The page title and welcome message both come from the self password
 * reset title string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Common.MasterPages;
using Daldalio.Adaxes.Web.UI.Common.Pages;
using Daldalio.Adaxes.Web.UI.PasswordSelfService.UserControls;

namespace Daldalio.Adaxes.Web.UI
{
    public class Offline : PageBase
    {
        protected SelfPasswordResetFormView MCtrl;

        public new SimpleMasterPage Master
        {
            get { return (SimpleMasterPage)base.Master; }
        }

        /// <summary>
        /// Raises the <see cref="System.Web.UI.Control.Init"/> event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        /// <remarks>This method hides the header links, hides the navigation panel
        /// on small screens and switches the form to offline mode.</remarks>
        protected override void OnInit(EventArgs e)
        {
            // Base init runs first, and the master page and form are changed only after it
            // returns.
            base.OnInit(e);

            Master.HeaderLinksVisible = false;
            // The class is appended with a leading space, so any classes already on the panel are
            // kept.
            Master.NavigationPanel.CssClass = Master.NavigationPanel.CssClass + " hide-sm";

            MCtrl.IsOffline = true;
        }

        protected override bool IsPageComponentEnabled
        {
            get { return WebInterfaceSection.ReadOnlyInstance.PasswordSelfServiceComponent.Enabled; }
        }

        protected override void BuildRequiredCssFilesCollection(ICollection<String> files)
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

            // Fills the shared title template with the reset title using current-culture
            // formatting; the master's welcome message then shows the same reset text.
            Title = String.Format(CultureInfo.CurrentCulture, Strings.TitleTemplate, PasswordSelfServiceStrings.SelfPasswordResetTitle);
            Master.WelcomeMessage = PasswordSelfServiceStrings.SelfPasswordResetTitle;
        }
    }
}
