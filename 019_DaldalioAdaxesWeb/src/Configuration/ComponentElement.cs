using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Configuration element of a Web interface component that can be switched on and off.
    /// </summary>
    public class ComponentElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets a value indicating whether the component is enabled.
        /// </summary>
        [ConfigurationProperty("enabled", IsRequired = true)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }
    }
}
