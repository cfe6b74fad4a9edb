/*
 * Edits the page sub-header HTML. The text is kept as a resource string referenced from the
 * section's SignInOptions.PageSubHeaderHtml. Load resolves that resource into the html field, Save
 * writes the field back through ConfigurationResourceHelper and IsModified compares the two. An
 * empty header is stored as the EmptyHtml marker, and the Html property reads that marker back as
 * an empty string.
 */
using System;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Settings
{
    internal class WebInterfacePageSubHeaderSettings : WebInterfaceSettingsImpl
    {
        private const string EmptyHtml = "&nbsp;";
        /// <summary>
        /// The resource key that IsModified and Load write into the element when it has none.
        /// </summary>
        private const string DefaultResourceKey = "Strings, PageSubHeaderHtml";

        WebInterfaceSection configurationObject;
        /// <summary>
        /// The raw value, which may be the EmptyHtml marker; Html hides the marker from callers.
        /// </summary>
        string html;

        public WebInterfacePageSubHeaderSettings(string configurationType)
            : base(configurationType)
        {
        }


        public override object ConfigurationObject
        {
            get
            {
                return configurationObject;
            }
            set
            {
                // Unlike the other settings, nothing is thrown here after the helper.
                configurationObject = value as WebInterfaceSection;
                if (configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebInterfaceSection));
                }
            }
        }

        public override object DefaultConfigurationObject
        {
            set
            {
                var _configurationObject = value as WebInterfaceSection;
                if (_configurationObject == null)
                {
                    ExceptionThrowHelper.ThrowConfigElementInvalidCastException(typeof(WebInterfaceSection));
                }
                base.DefaultConfigurationObject = value;
            }
        }


        public override bool IsModified()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);


            ResourceStringElement html = configurationObject.SignInOptions.PageSubHeaderHtml;

            // An empty key is replaced on the bound element itself. A section with no key
            // therefore reads, and later saves to, the default resource.
            if (string.IsNullOrEmpty(html.ResourceKey))
            {
                html.ResourceKey = DefaultResourceKey;
            }
            // With the equality rules below, a resource holding "" and a field holding "&nbsp;"
            // count as unchanged.
            if
                (
                    !HtmlEquals(ConfigurationResourceHelper.GetResourceString(this.ConfigurationType, html), this.html)
                )
            {
                return true;
            }

            return false;
        }

        public override void Load()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);


            ResourceStringElement html = configurationObject.SignInOptions.PageSubHeaderHtml;

            if (string.IsNullOrEmpty(html.ResourceKey))
            {
                html.ResourceKey = DefaultResourceKey;
            }


            this.html = ConfigurationResourceHelper.GetResourceString(this.ConfigurationType, html);
        }

        public override void Save()
        {
            ExceptionThrowHelper.ThrowIfConfigElementIsNull(configurationObject);

            // Uses whatever key the element holds now; after Load, an empty key has already been
            // replaced with the default.
            ConfigurationResourceHelper.SetResourceString(this.ConfigurationType, configurationObject.SignInOptions.PageSubHeaderHtml, this.html);
        }

        public override void CopyTo(object copy)
        {
            WebInterfacePageSubHeaderSettings settings = copy as WebInterfacePageSubHeaderSettings;
            // The value goes through Html, so the marker reads as "" and the setter stores the
            // marker again, leaving the target with the same value as this instance.
            settings.Html = this.Html;
        }


        public string Html
        {
            get
            {
                // Case is ignored, so "&NBSP;" is also reported as an empty string.
                if (StringComparer.OrdinalIgnoreCase.Equals(this.html, EmptyHtml))
                {
                    return String.Empty;
                }
                else
                {
                    return this.html;
                }
            }
            set
            {
                // When Html is set to null or an empty string, "&nbsp;" is stored, and reading
                // Html back returns String.Empty.
                html = string.IsNullOrEmpty(value) ? EmptyHtml : value;
            }
        }

        private static bool HtmlEquals(string rh, string lh)
        {
            // An empty string, null and "&nbsp;" in any case all count as the same empty header.
            if (IsHtmlEmpty(rh) && IsHtmlEmpty(lh))
            {
                return true;
            }
            return StringComparer.Ordinal.Equals(rh, lh);
        }

        private static bool IsHtmlEmpty(string value)
        {
            return string.IsNullOrEmpty(value) || StringComparer.OrdinalIgnoreCase.Equals(value, EmptyHtml);
        }
    }
}
