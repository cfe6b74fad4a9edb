using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// A <see cref="ConfigurationElement"/> that specifies Active Directory objects
    /// to be displayed under the corresponding Active Directory panel as links for quick access.
    /// </summary>
    public class CustomDirectoryObjectContentElement : ConfigurationElement
    {
        /// <summary>
        /// A default collection of <see cref="CustomDirectoryObjectElement"/>,
        /// each of which references an Active Directory object to be displayed.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true, IsRequired = true)]
        public CustomDirectoryObjectElementCollection Items
        {
            get
            {
                // Default collection: entries sit directly under customObjects, with no wrapping
                // element.
                return (CustomDirectoryObjectElementCollection)this[""];
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="CustomDirectoryObjectGroupElement"/>,
        /// each of which contains <see cref="CustomDirectoryObjectElementCollection"/>
        /// to be displayed in the common group.
        /// </summary>
        [ConfigurationProperty("groups")]
        public CustomDirectoryObjectGroupElementCollection Groups
        {
            get
            {
                // Grouped links are read separately under groups, and each group holds its own
                // item collection.
                return (CustomDirectoryObjectGroupElementCollection)this["groups"];
            }
        }
    }
}
