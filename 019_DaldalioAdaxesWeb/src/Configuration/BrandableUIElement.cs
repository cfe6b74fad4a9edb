namespace Daldalio.Adaxes.Web.Configuration
{
    using System.Configuration;

    /// <summary>
    /// Configuration element for Branding section
    /// </summary>
    public class BrandableUIElement : ConfigurationElement
    {
        /// <summary>
        /// Gets additional CSS values the user can configure in the "Look and Feel" section of the Admin Web Portal
        /// </summary>
        [ConfigurationProperty("customCssValues", IsRequired = false, IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(KeyValueConfigurationCollection))]
        public KeyValueConfigurationCollection CustomCssValues
        {
            get
            {
                // The configuration system creates this collection on access, so it is empty
                // rather than null when the file has no customCssValues.
                return (KeyValueConfigurationCollection)base["customCssValues"];
            }
        }

        /// <summary>
        /// Gets or sets a value that determines whether or not to display the company logo
        /// </summary>
        [ConfigurationProperty("displayLogo", DefaultValue = false)]
        public bool DisplayLogo
        {
            // Defaults to false, so the logo is hidden unless the file turns it on.
            get { return (bool)this["displayLogo"]; }
            set { this["displayLogo"] = value; }
        }
    }
}
