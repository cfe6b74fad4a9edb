/*
 * Carries the legacy sign-in page header HTML and help/support link visibility over to the new
 * sign-in page customization settings, and sets their defaults. MigrateCore copies the header only
 * when it differs from the stock header and is not empty, then derives the customization flag from
 * whatever header the target now holds.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration;
using Daldalio.Adaxes.Web.Migration.Utils;

namespace Daldalio.Adaxes.Web.Migration.Migrators
{
    internal class SignInPageCustomizationSettingsMigrator : MigratorBase
    {
        /// <summary>
        /// Stock header text; a legacy header equal to it, ignoring case, counts as not customized.
        /// </summary>
        private const string DefaultTopPartHtml = "<div class=\"signInCurrentUser\"><a href=\"Help/default.htm?HowDoI.ConfigureWebUI.EnableAutoLogon.html\" title=\"Learn how to enable automatic logon to the Adaxes Web Interface using credentials of a currently logged on user.\" target=\"_blank\">How to sign in as the current user?</a></div>";

        private IAdmWebUISignInPageCustomizationSettings target;

        public SignInPageCustomizationSettingsMigrator(IAdmWebUISignInPageCustomizationSettings target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        /// <summary>
        /// Settings whose legacy sections are missing leave the target's values unchanged.
        /// </summary>
        protected override void MigrateCore(object source)
        {
            var settings = (WebInterfaceSection)source;
            var legacySignInOptionsSettings = settings.SignInOptions;
            var legacySupportLinkSettings = settings.SupportLink;
            var legacyHelpLinkSettings = settings.HelpLink;

            if (legacySignInOptionsSettings != null)
            {
                using (new SectionMark("TopPartHtml"))
                {
                    string topPartHtml = ResourceStringElementConverter.ConvertToNewString(legacySignInOptionsSettings.PageSubHeaderHtml);
                    
                    // A header that matches the stock text or is empty HTML is not copied, so the
                    // target keeps its existing TopPartHtml.
                    if (!StringComparer.OrdinalIgnoreCase.Equals(DefaultTopPartHtml, topPartHtml) &&
                        !AppConfigSection.IsEmptyHtml(topPartHtml))
                    {
                        target.TopPartHtml = topPartHtml;
                    }
                }
            }

            using (new SectionMark("TopPartHtmlCustomizationEnabled"))
            {
                // Reads back from the target, so the flag reflects a header copied just above or
                // any value the target already held.
                target.TopPartHtmlCustomizationEnabled = !String.IsNullOrEmpty(target.TopPartHtml);
            }

            // Written only when both legacy link sections exist; if one is missing, the setting
            // stays as it was.
            if ((legacyHelpLinkSettings != null) && (legacySupportLinkSettings != null))
            {
                using (new SectionMark("HelpSupportLinksEnabled"))
                {
                    // Enabled if either link was visible: for example, help hidden and support
                    // visible gives true.
                    target.HelpSupportLinksEnabled = legacyHelpLinkSettings.Visible | legacySupportLinkSettings.Visible;
                }
            }
        }

        /// <summary>
        /// Top-part customization starts enabled with empty HTML; the bottom part, the help/support
        /// links and language selection start disabled.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            target.TopPartHtmlCustomizationEnabled = true;
            target.TopPartHtml = String.Empty;
            target.BottomPartHtmlCustomizationEnabled = false;
            target.BottomPartHtml = String.Empty;
            target.HelpSupportLinksEnabled = false;
            target.LanguageSelectionEnabled = false;
        }
    }
}
