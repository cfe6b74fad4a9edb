using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Home
{
    /// <summary>
    /// A <see cref="ConfigurationElement"/> that groups link to Active Directory objects
    /// to be displayed under the Active Directory panel in the Active Directory Management home page.
    /// </summary>
    public class CustomDirectoryObjectGroupElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets a <see cref="ResourceStringElement"/>
        /// that specifies the name of the group of Active Directory objects to be displayed.
        /// </summary>
        [ConfigurationProperty("title", IsRequired = true)]
        public ResourceStringElement Title
        {
            get
            {
                // Required: a group without a title element fails to load.
                return (ResourceStringElement)this["title"];
            }
            set
            {
                this["title"] = value;
            }
        }

        /// <summary>
        /// Gets a default collection of <see cref="CustomDirectoryObjectElement"/>,
        /// each of which represents a link to a certain Active Directory object.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true, IsRequired = true)]
        public CustomDirectoryObjectElementCollection Items
        {
            get
            {
                // Default collection: links sit directly inside the group element and are keyed by
                // DN within this group.
                return (CustomDirectoryObjectElementCollection)this[""];
            }
        }
    }
}
