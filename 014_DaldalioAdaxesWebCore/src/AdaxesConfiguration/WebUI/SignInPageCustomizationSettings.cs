/*
 * Holds the sign-in page customization options: top and bottom HTML fragments, each with its own
 * enable flag, plus switches for help and support links and for language selection. Values are set
 * once by the constructor and exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    using System;

    [Serializable]
    public class SignInPageCustomizationSettings
    {
        private bool topPartHtmlCustomizationEnabled;

        private string topPartHtml;

        private bool bottomPartHtmlCustomizationEnabled;

        private string bottomPartHtml;

        private bool helpSupportLinksEnabled;

        private bool languageSelectionEnabled;

        /// <summary>
        /// Stores each HTML string unchanged regardless of its flag, so the flag and the text are
        /// independent values. When no settings are given, WebUIConfigurationSnapshot builds this
        /// with both HTML parts off and null but help links and language selection on.
        /// </summary>
        public SignInPageCustomizationSettings(
            bool topPartHtmlCustomizationEnabled,
            string topPartHtml,
            bool bottomPartHtmlCustomizationEnabled,
            string bottomPartHtml,
            bool helpSupportLinksEnabled,
            bool languageSelectionEnabled)
        {
            this.topPartHtmlCustomizationEnabled = topPartHtmlCustomizationEnabled;
            this.topPartHtml = topPartHtml;
            this.bottomPartHtmlCustomizationEnabled = bottomPartHtmlCustomizationEnabled;
            this.bottomPartHtml = bottomPartHtml;
            this.helpSupportLinksEnabled = helpSupportLinksEnabled;
            this.languageSelectionEnabled = languageSelectionEnabled;
        }

        public bool TopPartHtmlCustomizationEnabled
        {
            get { return topPartHtmlCustomizationEnabled; }
        }

        public string TopPartHtml
        {
            get { return topPartHtml; }
        }

        public bool BottomPartHtmlCustomizationEnabled
        {
            get { return bottomPartHtmlCustomizationEnabled; }
        }

        public string BottomPartHtml
        {
            get { return bottomPartHtml; }
        }

        public bool HelpSupportLinksEnabled
        {
            get { return helpSupportLinksEnabled; }
        }

        public bool LanguageSelectionEnabled
        {
            get { return languageSelectionEnabled; }
        }
    }
}
