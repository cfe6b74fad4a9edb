/*
 * Binds the web service's configuration section: two provider elements, three file-name settings
 * and an object-class-to-RDN-type map, each read through the base ConfigurationSection indexer.
 * After the framework reads the section, PostDeserialize requires exactly one enabled provider and
 * non-empty file names, and throws ConfigurationErrorsException otherwise. Code that reads the
 * section can therefore rely on those rules.
 */
using System.Configuration;
using System.Globalization;
using Daldalio.Adaxes.SpmlWebService.Resources;

namespace Daldalio.Adaxes.SpmlWebService.Configuration
{
    /// <summary>
    /// Read from the "daldalio/spmlWebService" section. Values are checked in PostDeserialize.
    /// </summary>
    public class SpmlWebServiceConfigurationSection : ConfigurationSection
    {
        public const string SectionName = "daldalio/spmlWebService";

        /// <summary>
        /// Optional: when the element is omitted, the framework supplies a default element, so the
        /// Disabled checks below still have an object to read.
        /// </summary>
        [ConfigurationProperty("ldapProvider", IsRequired = false)]
        public LdapProviderElement LdapProvider
        {
            get { return (LdapProviderElement)this["ldapProvider"]; }
            set { this["ldapProvider"] = value; }
        }

        [ConfigurationProperty("adaxesProvider", IsRequired = false)]
        public AdaxesProviderElement AdaxesProvider
        {
            get { return (AdaxesProviderElement)this["adaxesProvider"]; }
            set { this["adaxesProvider"] = value; }
        }

        /// <summary>
        /// IsRequired only rejects a missing attribute; PostDeserialize catches an empty value.
        /// </summary>
        [ConfigurationProperty("schemaFile", IsRequired = true)]
        public string SchemaFile
        {
            get { return (string)this["schemaFile"]; }
            set { this["schemaFile"] = value; }
        }

        [ConfigurationProperty("capabilitiesFile", IsRequired = true)]
        public string CapabilitiesFile
        {
            get { return (string)this["capabilitiesFile"]; }
            set { this["capabilitiesFile"] = value; }
        }

        [ConfigurationProperty("sampleSpmlRequestsFile", IsRequired = true)]
        public string SampleSpmlRequestsFile
        {
            get { return (string)this["sampleSpmlRequestsFile"]; }
            set { this["sampleSpmlRequestsFile"] = value; }
        }

        /// <summary>
        /// Read-only, because the framework fills the collection from the configuration file.
        /// </summary>
        [ConfigurationProperty("objectClassToRdnTypeMap", IsRequired = true)]
        public KeyValueConfigurationCollection ObjectClassToRdnTypeMap
        {
            get { return (KeyValueConfigurationCollection)this["objectClassToRdnTypeMap"]; }
        }

        /// <summary>
        /// Runs after the section is deserialized; an exception thrown here reaches the code that
        /// first reads the section.
        /// </summary>
        protected override void PostDeserialize()
        {
            base.PostDeserialize();

            // These two checks leave exactly one provider enabled, so GetNamespacePrefix and the
            // target list in SpmlTargetsInfo always find one to use.
            if (LdapProvider.Disabled && AdaxesProvider.Disabled)
            {
                var message = Strings.ErrorLdapAndAdaxesProviderAreBothDisabled;
                throw new ConfigurationErrorsException(message);
            }

            if (!LdapProvider.Disabled && !AdaxesProvider.Disabled)
            {
                var message = Strings.ErrorLdapAndAdaxesProviderAreBothEnabled;
                throw new ConfigurationErrorsException(message);
            }

            // Each empty file setting produces the same template message, filled with the
            // attribute name and the section name; checking stops at the first failure.
            if (string.IsNullOrEmpty(SampleSpmlRequestsFile))
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture, Strings.ErrorRequiredAttrNotSpecifiedTemplate,
                    "sampleSpmlRequestsFile", SectionName);

                throw new ConfigurationErrorsException(message);
            }

            if (string.IsNullOrEmpty(SchemaFile))
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture, Strings.ErrorRequiredAttrNotSpecifiedTemplate,
                    "schemaFile", SectionName);

                throw new ConfigurationErrorsException(message);
            }

            if (string.IsNullOrEmpty(CapabilitiesFile))
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture, Strings.ErrorRequiredAttrNotSpecifiedTemplate,
                    "capabilitiesFile", SectionName);

                throw new ConfigurationErrorsException(message);
            }
        }
    }
}
