using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Configuration element of a link shown in the Web interface: whether it is shown, its text
    /// and its alternate text.
    /// </summary>
    public class LinkElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets a value indicating whether the link is shown.
        /// </summary>
        [ConfigurationProperty("visible", IsRequired = false, DefaultValue = true)]
        public bool Visible
        {
            get { return (bool)this["visible"]; }
            set { this["visible"] = value; }
        }

        /// <summary>
        /// Gets the text of the link.
        /// </summary>
        /// <summary>
        /// Gets the link's address: the href of the support link, the navigateUrl of the help link.
        /// </summary>
        public string Url
        {
            get
            {
                var support = this as SupportLinkElement;
                if (support != null)
                    return support.Url;
                var help = this as HelpLinkElement;
                return help != null ? help.NavigateUrl : null;
            }
        }

        /// <summary>
        /// Gets or sets whether the link opens in a new window (the configurator's check box of each
        /// link).
        /// </summary>
        [ConfigurationProperty("targetBlank", IsRequired = false, DefaultValue = false)]
        public bool TargetBlank
        {
            get { return (bool)this["targetBlank"]; }
            set { this["targetBlank"] = value; }
        }

        [ConfigurationProperty("text")]
        public ResourceStringElement Text
        {
            get { return (ResourceStringElement)this["text"]; }
        }

        /// <summary>
        /// Gets the alternate text of the link.
        /// </summary>
        [ConfigurationProperty("altText")]
        public ResourceStringElement AltText
        {
            get { return (ResourceStringElement)this["altText"]; }
        }
    }
}
