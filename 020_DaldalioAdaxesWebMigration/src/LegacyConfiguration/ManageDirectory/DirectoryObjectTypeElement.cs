using System;
using System.Configuration;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.ManageDirectory
{
    /// <summary>
    /// A <see cref="ConfigurationElement"/> that defines an Active Directory object type.
    /// <para/>
    /// You can configure individual directory objects in the Adaxes Management section.
    /// <para/>
    /// You can specify its own icon and available Adaxes commands
    /// in the Active Directory Management home page and Manage Directory view.
    /// </summary>
    public class DirectoryObjectTypeElement : ConfigurationElement
    {
        /// <summary>
        /// Gets or sets an <i>lDAPDisplayName</i> of an Active Directory object type.
        /// </summary>
        [ConfigurationProperty("name", IsKey=true)]
        public String Name 
        {
            get 
            {
                // Marked IsKey, so this name identifies the type entry when entries are keyed or
                // compared.
                return (String)this["name"];
            }
            set
            {
                this["name"] = value;
            }
        }

        /// <summary>
        /// Configures the object viewer.
        /// </summary>
        [ConfigurationProperty("objectViewer")]
        public DirectoryObjectViewerElement ObjectViewer
        {
            get
            { 
                return (DirectoryObjectViewerElement)this["objectViewer"];
            }
            set
            {
                this["objectViewer"] = value;
            }
        }

        /// <summary>
        /// Configures the object editor.
        /// </summary>
        [ConfigurationProperty("objectEditor")]
        public DirectoryObjectFormViewControlElement ObjectEditor
        {
            get
            {
                // The editor, creator and rename form share one element type but are read from
                // different XML element names, so each is configured separately.
                return (DirectoryObjectFormViewControlElement)this["objectEditor"];
            }
            set
            {
                this["objectEditor"] = value;
            }
        }

        /// <summary>
        /// Configures the object creator.
        /// </summary>
        [ConfigurationProperty("objectCreator")]
        public DirectoryObjectFormViewControlElement ObjectCreator
        {
            get
            {
                return (DirectoryObjectFormViewControlElement)this["objectCreator"];
            }
            set
            {
                this["objectCreator"] = value;
            }
        }

        /// <summary>
        /// Configures the object Rename form.
        /// </summary>
        [ConfigurationProperty("objectRenameControl")]
        public DirectoryObjectFormViewControlElement ObjectRenameControl
        {
            get
            {
                return (DirectoryObjectFormViewControlElement)this["objectRenameControl"];
            }
            set
            {
                this["objectRenameControl"] = value;
            }
        }

        /// <summary>
        /// Configures icons that correspond to objects of this type.
        /// </summary>
        [ConfigurationProperty("icons")]
        [ConfigurationCollection(typeof(ObjectTypeIconElementCollection))]
        public ObjectTypeIconElementCollection Icons
        {
            get
            {
                // No setter: icons change through the collection itself.
                return (ObjectTypeIconElementCollection)this["icons"];
            }
        }

        /// <summary>
        /// Configures available commands.
        /// </summary>
        [ConfigurationProperty("operations")]
        public DirectoryObjectOperationsElement Operations
        {
            get
            {
                // Holds both the standard and the add-on command lists for this object type.
                return (DirectoryObjectOperationsElement)this["operations"];
            }
            set
            {
                this["operations"] = value;
            }
        }
    }
}
