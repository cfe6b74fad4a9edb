using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.ManageDirectory
{
    /// <summary>
    /// Configures operations available for an Active Directory object.
    /// </summary>
    public class DirectoryObjectOperationsElement : ConfigurationElement
    {
        /// <summary>
        /// Configures commands for work with an Active Directory object.
        /// </summary>
        [ConfigurationProperty("standardOperations")]
        [ConfigurationCollection(typeof(DirectoryObjectOperationElementCollection))]
        public DirectoryObjectOperationElementCollection StandardOperations
        {
            // No setter: entries change through the collection's own methods, never by replacing
            // the collection.
            get
            {
                return (DirectoryObjectOperationElementCollection)this["standardOperations"];
            }
        }

        /// <summary>
        /// Configures the add-on commands.
        /// </summary>
        [ConfigurationProperty("additionalOperations")]
        [ConfigurationCollection(typeof(DirectoryObjectAdditionalOperationElementCollection))]
        public DirectoryObjectAdditionalOperationElementCollection AdditionalOperations
        {
            get
            {
                // Read from a separate additionalOperations element, with its own collection type.
                return (DirectoryObjectAdditionalOperationElementCollection)this["additionalOperations"];
            }
        }
    }
}
