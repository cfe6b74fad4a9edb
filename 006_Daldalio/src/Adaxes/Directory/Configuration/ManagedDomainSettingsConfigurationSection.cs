/*
 * Exposes the managedDomainSettings section of the application configuration as typed properties.
 * Instance loads the section by its path, and each property reads or writes the base element
 * collection under its own attribute key.
 */
using System.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Configuration
{
    public class ManagedDomainSettingsConfigurationSection : ConfigurationSectionBase
    {
        /// <summary>
        /// Instance passes this path to ConfigurationManager.GetSection, so it must match the name
        /// under which the section is registered in the configuration file.
        /// </summary>
        public const string SectionName = "daldalio.adaxes/managedDomainSettings";

        /// <summary>
        /// Returns null when the configuration file has no section under SectionName; callers must
        /// handle that case.
        /// </summary>
        public static ManagedDomainSettingsConfigurationSection Instance => (ManagedDomainSettingsConfigurationSection)ConfigurationManager.GetSection(SectionName);

        /// <summary>
        /// The key in the ConfigurationProperty attribute must equal the indexer key below, or the
        /// getter reads a different entry.
        /// </summary>
        [ConfigurationProperty("allowedDomainControllers")]
        public KeyValueConfigurationCollection AllowedDomainControllers => (KeyValueConfigurationCollection)base["allowedDomainControllers"];

        [ConfigurationProperty("azureAD")]
        public AzureADSettingsConfigurationElement AzureAD
        {
            get { return (AzureADSettingsConfigurationElement)base["azureAD"]; }
            set { base["azureAD"] = value; }
        }
    }
}
