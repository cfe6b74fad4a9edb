using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Configuration element of the help link of the Web interface.
    /// </summary>
    public class HelpLinkElement : LinkElement
    {
        /// <summary>
        /// Gets or sets the address the help link opens.
        /// </summary>
        [ConfigurationProperty("navigateUrl", IsRequired = false, DefaultValue = "")]
        public string NavigateUrl
        {
            get { return (string)this["navigateUrl"]; }
            set { this["navigateUrl"] = value; }
        }
    }
}
