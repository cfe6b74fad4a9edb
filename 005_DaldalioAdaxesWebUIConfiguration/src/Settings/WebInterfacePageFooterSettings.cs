using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using System;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    /// <summary>
    /// Gather the settings for Footer
    /// of the web interface pages
    /// </summary>
    internal class WebInterfacePageFooterSettings :
        WebInterfaceSettingsImpl
    {
        /// <summary>
        /// Stored instead of an empty footer; the Html property maps it back to an empty string.
        /// </summary>
        private const string emptyHtml = "&nbsp;";

        private WebInterfaceSection section;

        /// <summary>
        /// Create new instance of footer settings 
        /// </summary>
        /// <param name="configurationType">configuration type</param>
        public WebInterfacePageFooterSettings(string configurationType)
            : base(configurationType)
        { }

        #region Properties

        /// <summary>
        /// Gets or sets HTML for the page footer
        /// </summary>
        public string Html
        {
            // The marker is matched ignoring case, so "&NBSP;" also reads as empty.
            get {
                if (StringComparer.OrdinalIgnoreCase.Equals(html, emptyHtml))
                {
                    return string.Empty;
                }
                return html;
            }
            set {
                // Null or empty input is stored as the marker. Example: setting "" stores
                // "&nbsp;", and reading back returns "".
                html = string.IsNullOrEmpty(value) ? 
                    emptyHtml : 
                    value;
            }
        }
        private string html;

        /// <summary>
        /// Compares two HTML.
        /// Empty HTML equals
        /// </summary>
        private static bool HtmlEquals(string rh, string lh)
        {
            // Null, "" and "&nbsp;" in any case all count as equal; any other HTML is compared
            // exactly, case included.
            if (IsHtmlEmpty(rh) && IsHtmlEmpty(lh))
            {
                return true;
            }
            return StringComparer.Ordinal.Equals(rh, lh);
        }

        /// <summary>
        /// Returns true if delivered
        /// HTML can be considered as empty
        /// </summary>
        /// <param name="value">html to check</param>
        private static bool IsHtmlEmpty(string value)
        {
            return String.IsNullOrEmpty(value) ||
                StringComparer.OrdinalIgnoreCase.Equals(value, emptyHtml);
        }
        #endregion

        /// <summary>
        /// Gets or sets configuration element
        /// to store the settings to
        /// </summary>
        public override object ConfigurationObject
        {
            get
            {
                return section;
            }
            set
            {
                // Unlike DefaultConfigurationObject, the base class is not given this value; the
                // section is kept only here.
                section = value as WebInterfaceSection;

                if (section == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(WebInterfaceSection));
            }
        }

        /// <summary>
        /// Sets configuration object which will
        /// be used to store default values on save
        /// </summary>
        public override object DefaultConfigurationObject
        {
            set
            {
                WebInterfaceSection webInterfaceSection =
                    value as WebInterfaceSection;

                // The type is checked before the value reaches the base class.
                if (webInterfaceSection == null)
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(
                        typeof(WebInterfaceSection));

                base.DefaultConfigurationObject = value;
            }
        }

        /// <summary>
        /// Check if the settings has been changed
        /// </summary>
        /// <returns>true if settings was changed</returns>
        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(section);

            // The stored footer is read through the resource helper for this configuration type,
            // so the comparison is made against the text that Load would produce.
            if (!HtmlEquals(
                ConfigurationResourceHelper.GetResourceString(
                    ConfigurationType, section.PageFooterHtml),
                    html))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get settings from the configuration object
        /// </summary>
        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(section);

            // Assigned to the field directly, bypassing the Html setter, so html can be null or
            // empty here until Html is set.
            html =
                ConfigurationResourceHelper.GetResourceString(
                    ConfigurationType, section.PageFooterHtml);
        }

        /// <summary>
        /// Save settings to the configuration object
        /// </summary>
        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(section);

            // Whatever html holds is written back, including the marker when the footer was
            // cleared through Html.
            ConfigurationResourceHelper.SetResourceString(ConfigurationType, section.PageFooterHtml, html);
        }

        /// <summary>
        /// Copy settings to another instance
        /// </summary>
        /// <param name="copy">an object to copy settings to</param>
        public override void CopyTo(object copy)
        {
            WebInterfacePageFooterSettings copySettings =
                copy as WebInterfacePageFooterSettings;

            if (copySettings == null)
                return;

            // Goes through the Html setter, so a null or empty footer becomes the marker in the
            // copy.
            copySettings.Html = this.html;
        }
    }
}
