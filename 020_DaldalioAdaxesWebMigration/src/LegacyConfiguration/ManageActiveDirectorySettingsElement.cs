using System.Configuration;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    /// <summary>
    /// Legacy configuration element of the directory management pages: the object types with their
    /// viewers and editors, the operations, and the browse settings.
    /// </summary>
    public class ManageActiveDirectorySettingsElement : ConfigurationElement
    {
        /// <summary>
        /// Gets the settings of the object types.
        /// </summary>
        [ConfigurationProperty("objectTypes")]
        [ConfigurationCollection(typeof(DirectoryObjectTypeElementCollection))]
        public DirectoryObjectTypeElementCollection ObjectTypes
        {
            get { return (DirectoryObjectTypeElementCollection)this["objectTypes"]; }
        }

        /// <summary>
        /// Gets the standard and additional operations.
        /// </summary>
        [ConfigurationProperty("operations")]
        public DirectoryObjectOperationsElement Operations
        {
            get { return (DirectoryObjectOperationsElement)this["operations"]; }
        }

        /// <summary>
        /// Gets the settings of browsing the directory.
        /// </summary>
        [ConfigurationProperty("browseActiveDirectorySettings")]
        public BrowseActiveDirectorySettingsElement BrowseActiveDirectorySettings
        {
            get { return (BrowseActiveDirectorySettingsElement)this["browseActiveDirectorySettings"]; }
        }
    }
}
