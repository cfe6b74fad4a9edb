/*
 * Edits a link element's text, alt text, URL and visibility. Text and alt text are not stored on
 * the element itself: the element holds resource references, which ConfigurationResourceHelper
 * resolves and updates for the current ConfigurationType. The URL lives on different properties
 * depending on the element's concrete type, and GetUrl and SetUrl choose between them. IsModified
 * compares current values against what Load would read.
 */
using System;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfaceLinkSettings : WebInterfaceSettingsImpl
    {
        LinkElement configurationObject;

        public WebInterfaceLinkSettings(string configurationType)
            : base(configurationType)
        {
        }

        public override object ConfigurationObject
        {
            get
            {
                return this.configurationObject;
            }
            set
            {
                this.configurationObject = value as LinkElement;
                if (this.configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(LinkElement));
                }
            }
        }

        public override bool IsModified()
        {
            // Reads the bound element directly, so ConfigurationObject must be set before this is
            // called.
            LinkElement config = this.configurationObject;

            // Texts use IsResxEquals, so null and "" count as equal. The URL uses ordinal string
            // inequality, and visibility is a plain comparison.
            bool isModified =
                !IsResxEquals(AltText, ConfigurationResourceHelper.GetResourceString(ConfigurationType, config.AltText)) ||
                !IsResxEquals(Text, ConfigurationResourceHelper.GetResourceString(ConfigurationType, config.Text)) ||
                this.Url != GetUrl(config) ||
                this.Visible != config.Visible;

            return isModified;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            LinkElement config = this.configurationObject;

            this.AltText = ConfigurationResourceHelper.GetResourceString(ConfigurationType, config.AltText);
            this.Text = ConfigurationResourceHelper.GetResourceString(ConfigurationType, config.Text);
            this.Url = GetUrl(config);
            this.Visible = config.Visible;
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(this.configurationObject);

            LinkElement config = this.configurationObject;

            // The new texts are written into resources under the element's existing references.
            // Only Visible and the URL are written onto the element.
            ConfigurationResourceHelper.SetResourceString(this.ConfigurationType, config.AltText, this.AltText);
            ConfigurationResourceHelper.SetResourceString(this.ConfigurationType, config.Text, this.Text);
            SetUrl(config, this.Url);
            config.Visible = this.Visible;
        }

        public override void CopyTo(object copy)
        {
            WebInterfaceLinkSettings settings = copy as WebInterfaceLinkSettings;
            if (settings == null) return;

            settings.AltText = this.AltText;
            settings.TargetBlank = this.TargetBlank;
            settings.Text = this.Text;
            settings.Url = this.Url;
            settings.Visible = this.Visible;
        }

        public bool Visible { get; set; }

        public string Url { get; set; }

        public string Text { get; set; }

        public bool TargetBlank { get; set; }

        public string AltText { get; set; }

        /// <summary>
        /// The address of the link: the url of the support link, the navigate url of the help link.
        /// The web.config's links keep no "open in a new window" flag, so TargetBlank is not stored.
        /// </summary>
        static string GetUrl(LinkElement config)
        {
            var support = config as SupportLinkElement;
            if (support != null)
                return support.Url;
            var help = config as HelpLinkElement;
            // An element that is neither link type yields null.
            return help != null ? help.NavigateUrl : null;
        }

        /// <summary>
        /// Only the matching subtype is written. A help link gets an empty string in place of null,
        /// while a support link takes the value as given, so null stays null for a support link and
        /// becomes "" for a help link.
        /// </summary>
        static void SetUrl(LinkElement config, string url)
        {
            var support = config as SupportLinkElement;
            if (support != null)
                support.Url = url;
            var help = config as HelpLinkElement;
            if (help != null)
                help.NavigateUrl = url ?? string.Empty;
        }

        /// <summary>
        /// Null and empty match each other; otherwise the comparison is ordinal and case-sensitive,
        /// so "Help" against "help" differs.
        /// </summary>
        static bool IsResxEquals(string a, string b)
        {
            if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
            {
                return true;
            }
            return StringComparer.Ordinal.Equals(a, b);
        }
    }
}
