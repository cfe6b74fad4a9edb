using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.O365
{
    /// <summary>
    /// Defines the configuration schema for O365 properties.
    /// </summary>
    public class O365PropertiesElement : ConfigurationElement
    {
        /// <summary>
        /// Gets whether specific fields from Office 365 will be retrieved.
        /// </summary>
        [ConfigurationProperty("displayOnlySpecificFields", DefaultValue = false)]
        public bool DisplayOnlySpecificFields
        {
            // Reads as false when absent, while the three field flags below read as true.
            get { return (bool)this["displayOnlySpecificFields"]; }
            set { this["displayOnlySpecificFields"] = value; }
        }

        /// <summary>
        /// Gets whether the Tenant field should be visible or invisible.
        /// </summary>
        [ConfigurationProperty("tenantEnabled", DefaultValue = true)]
        public bool TenantEnabled
        {
            get { return (bool)this["tenantEnabled"]; }
            set { this["tenantEnabled"] = value; }
        }

        /// <summary>
        /// Gets whether the Location field should be visible or invisible.
        /// </summary>
        [ConfigurationProperty("locationEnabled", DefaultValue = true)]
        public bool LocationEnabled
        {
            get { return (bool)this["locationEnabled"]; }
            set { this["locationEnabled"] = value; }
        }

        /// <summary>
        /// Gets whether the SignInStatus field should be visible or invisible.
        /// </summary>
        [ConfigurationProperty("signInStatusEnabled", DefaultValue = true)]
        public bool SignInStatusEnabled
        {
            get { return (bool)this["signInStatusEnabled"]; }
            set { this["signInStatusEnabled"] = value; }
        }


        /// <summary>
        /// Defines the configuration schema for O365 Licenses.
        /// </summary>
        [ConfigurationProperty("licenses")]
        public O365LicensesElement Licenses
        {
            // Stored as the nested "licenses" element. Its visible-license list is committed only
            // when the element is saved or unmerged.
            get { return (O365LicensesElement)this["licenses"]; }
            set { this["licenses"] = value; }
        }
    }
}
