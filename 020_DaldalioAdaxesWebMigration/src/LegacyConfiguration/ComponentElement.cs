namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    using System.Configuration;

    /// <summary>
    /// Represents the configuration section that defines a component element.
    /// </summary>
    public class ComponentElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets a value indicating whether the component should be enabled; otherwise, false.
        /// </summary>
        [ConfigurationProperty("enabled", IsRequired = true)]
        public bool Enabled
        {
            get
            {
                // The null check keeps the getter from failing when no value is present. In that
                // case the component reads as disabled.
                object enabledObject = this["enabled"];
                return enabledObject == null ? false : (bool)enabledObject;
            }

            set { this["enabled"] = value; }
        }
    }
}
