/*
 * Condenses the sign-in page customization into what is shown before authentication: optional top
 * and bottom HTML, the help link and language selection switches, and username settings built by
 * PreauthUsernameSettings. Each of the three constructor arguments must be non-null, or
 * ArgumentNullException is thrown.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
    public class PreauthPageSettings
    {
        private readonly string topPartHtml;
        private readonly string bottomPartHtml;

        private readonly bool helpSupportLinksEnabled;

        private readonly bool languageSelectionEnabled;

        private readonly PreauthUsernameSettings usernameSettings;

        public PreauthPageSettings(
            SignInPageCustomizationDto pageCustomizationSettings,
            SignInUsernameSettingsDto signInUsernameSettings,
            BruteForceProtectionSettingsDto bruteForceProtectionSettings)
        {
            if (pageCustomizationSettings == null)
            {
                throw new ArgumentNullException("pageCustomizationSettings");
            }

            if (signInUsernameSettings == null)
            {
                throw new ArgumentNullException("signInUsernameSettings");
            }

            if (bruteForceProtectionSettings == null)
            {
                throw new ArgumentNullException("bruteForceProtectionSettings");
            }

            // Each HTML part is copied only when its enabled flag is set; otherwise the field
            // keeps its default of null. A disabled part therefore reads as null even if HTML text
            // is configured; for example, TopPartHtmlEnabled false with TopPartHtml set gives
            // TopPartHtml null.
            if (pageCustomizationSettings.TopPartHtmlEnabled)
            {
                topPartHtml = pageCustomizationSettings.TopPartHtml;
            }

            if (pageCustomizationSettings.BottomPartHtmlEnabled)
            {
                bottomPartHtml = pageCustomizationSettings.BottomPartHtml;
            }

            helpSupportLinksEnabled = pageCustomizationSettings.HelpSupportLinksEnabled;

            languageSelectionEnabled = pageCustomizationSettings.LanguageSelectionEnabled;
            // PreauthUsernameSettings checks the username settings again for null before deriving
            // its values from them.
            usernameSettings = new PreauthUsernameSettings(signInUsernameSettings);
        }

        public string TopPartHtml { get => topPartHtml; }
        public string BottomPartHtml { get => bottomPartHtml; }
        public bool HelpSupportLinksEnabled { get => helpSupportLinksEnabled; }
        public bool LanguageSelectionEnabled { get => languageSelectionEnabled; }

        public PreauthUsernameSettings UsernameSettings { get => usernameSettings; }
    }
}
