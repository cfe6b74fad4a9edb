/*
 * Holds a legacy link's settings, read from its attributes and child elements: two flags with
 * defaults and two resource-string children for the visible text and the alt text.
 */
using System.ComponentModel;
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    /// Legacy link shown in the Web interface: its visibility, text, alt text and whether it opens
    /// in a new window.
    /// </summary>
    public class LinkElement : ConfigurationElement
    {
        /// <summary>
        /// A missing attribute reads as true, so the link is shown unless the markup hides it.
        /// </summary>
        [ConfigurationProperty("visible", IsRequired = false, DefaultValue = true)]
        [TypeConverter(typeof(BooleanConverter))]
        public bool Visible
        {
            get { return (bool)this["visible"]; }
            set { this["visible"] = value; }
        }

        /// <summary>
        /// Defaults to false, so the link opens in the same window unless the markup says
        /// otherwise.
        /// </summary>
        [ConfigurationProperty("targetBlank", IsRequired = false, DefaultValue = false)]
        [TypeConverter(typeof(BooleanConverter))]
        public bool TargetBlank
        {
            get { return (bool)this["targetBlank"]; }
            set { this["targetBlank"] = value; }
        }

        /// <summary>
        /// The configuration system creates this child element even when the markup omits it.
        /// </summary>
        [ConfigurationProperty("text", IsRequired = false)]
        public ResourceStringElement Text
        {
            get { return (ResourceStringElement)this["text"]; }
        }

        [ConfigurationProperty("altText", IsRequired = false)]
        public ResourceStringElement AltText
        {
            get { return (ResourceStringElement)this["altText"]; }
        }
    }
}
