using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// Represents settings related to BrowseActiveDirectory pages: container browsing in Active Directory
    /// </summary>
    public class BrowseActiveDirectorySettingsElement : ConfigurationElement
    {
        /// <summary>
        /// The two collections are cached working copies of the configured values; edits to them
        /// reach the underlying properties only through EnsureCollectionsAreCommited.
        /// </summary>
        private CommaDelimitedStringCollection browseTreeViewObjectTypes;
        private CommaDelimitedStringCollection childObjectGridObjectTypes;

        /// <summary>
        /// Gets or sets the size limit for results returned from catalogue to accept.
        /// This property is applied for tree view.
        /// </summary>
        [ConfigurationProperty("browseTreeViewSizeLimit", DefaultValue = 200)]
        public int BrowseTreeViewSizeLimit
        {
            get
            {
                // The configuration system supplies the declared default of 200 when the attribute
                // is absent, so the cast does not see null.
                return (int)this["browseTreeViewSizeLimit"];
            }
            set
            {
                this["browseTreeViewSizeLimit"] = value;
            }
        }

        /// <summary>
        /// Gets the list of types of directory objects that should be shown in the tree view
        /// when browsing Active Directory.
        /// </summary>
        [TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
        [ConfigurationProperty("browseTreeViewObjectTypes")]
        [ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
        public StringCollection BrowseTreeViewObjectTypes
        {
            get
            {
                // The copy is made once, on first access; later changes to the stored property are
                // not picked up by this getter.
                if (browseTreeViewObjectTypes == null)
                {
                    CommaDelimitedStringCollection objectsInConfiguration = (CommaDelimitedStringCollection)this["browseTreeViewObjectTypes"];
                    // With no attribute present the property can read as null, so an empty
                    // collection stands in to keep the getter from returning null.
                    if (objectsInConfiguration == null)
                    {
                        objectsInConfiguration = new CommaDelimitedStringCollection();
                    }
                    // A clone is returned, not the stored collection, so callers can modify the
                    // list without touching the configuration value directly.
                    browseTreeViewObjectTypes = objectsInConfiguration.Clone();
                }
                return browseTreeViewObjectTypes;
            }
            // The private setter is used only when committing the cached copy back to the stored
            // property.
            private set
            {
                this["browseTreeViewObjectTypes"] = value;
            }
        }

        /// <summary>
        /// Gets the list of types of directory objects that should be shown in the child object grid
        /// when browsing Active Directory.
        /// </summary>
        [ConfigurationProperty("childObjectGridObjectTypes")]
        [TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
        [ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
        public StringCollection ChildObjectGridObjectTypes
        {
            get
            {
                if (childObjectGridObjectTypes == null)
                {
                    CommaDelimitedStringCollection objectsInConfiguration = (CommaDelimitedStringCollection)this["childObjectGridObjectTypes"];
                    if (objectsInConfiguration == null)
                    {
                        objectsInConfiguration = new CommaDelimitedStringCollection();
                    }
                    // Same caching rule as the tree view list: cloned once, then committed back
                    // only when it reports a change.
                    childObjectGridObjectTypes = objectsInConfiguration.Clone();
                }
                return childObjectGridObjectTypes;
            }
            private set
            {
                this["childObjectGridObjectTypes"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the "Browse Active Directory" node should be displayed in the tree view.
        /// </summary>
        [ConfigurationProperty("displayBrowseActiveDirectoryNode", DefaultValue = true)]
        public bool DisplayBrowseActiveDirectoryNode
        {
            get
            {
                return (bool)this["displayBrowseActiveDirectoryNode"];
            }
            set { this["displayBrowseActiveDirectoryNode"] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the "Browse Business Units" node should be displayed in the tree view.
        /// </summary>
        [ConfigurationProperty("displayBrowseBusinessUnitsNode", DefaultValue = true)]
        public bool DisplayBrowseBusinessUnitsNode
        {
            get
            {
                return (bool)this["displayBrowseBusinessUnitsNode"];
            }
            set { this["displayBrowseBusinessUnitsNode"] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the browse Active Directory and browse Business Units controls 
        /// should be displayed on the navigation panel
        /// </summary>
        [ConfigurationProperty("displayBrowseControlsOnNavigationPanel", DefaultValue = true)]
        public bool DisplayBrowseControlsOnNavigationPanel
        {
            get
            {
                return (bool)this["displayBrowseControlsOnNavigationPanel"];
            }
            set { this["displayBrowseControlsOnNavigationPanel"] = value; }
        }

        /// <summary>
        /// See the description of IsModified() in the MSDN for the base class.
        /// </summary>
        protected override bool IsModified()
        {
            // The cached copies are not part of the base element's state, so their changes must be
            // reported here or a save would drop them.
            if (browseTreeViewObjectTypes != null && browseTreeViewObjectTypes.IsModified)
            {
                return true;
            }
            if (childObjectGridObjectTypes != null && childObjectGridObjectTypes.IsModified)
            {
                return true;
            }
            return base.IsModified();
        }

        /// <summary>
        /// See the description of SerializeElement() in the MSDN for the base class.
        /// </summary>
        protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
        {
            // Cached edits are written into the stored properties first, because the base
            // serializer reads only those.
            EnsureCollectionsAreCommited();
            return base.SerializeElement(writer, serializeCollectionKey);
        }

        /// <summary>
        /// See the description of Unmerge() in the MSDN for the base class.
        /// </summary>
        protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode)
        {
            BrowseActiveDirectorySettingsElement source = sourceElement as BrowseActiveDirectorySettingsElement;
            BrowseActiveDirectorySettingsElement parent = parentElement as BrowseActiveDirectorySettingsElement;

            // Both elements are committed before the base compares them, so unsaved cached edits
            // on either side count in the difference.
            if (source != null)
            {
                source.EnsureCollectionsAreCommited();
            }
            if (parent != null)
            {
                parent.EnsureCollectionsAreCommited();
            }

            base.Unmerge(sourceElement, parentElement, saveMode);
        }

        /// <summary>
        /// A collection is written back only when it was read and then changed; one that was never
        /// accessed is left as the stored value.
        /// </summary>
        private void EnsureCollectionsAreCommited()
        {
            if (browseTreeViewObjectTypes != null && browseTreeViewObjectTypes.IsModified)
            {
                BrowseTreeViewObjectTypes = browseTreeViewObjectTypes;
            }
            if (childObjectGridObjectTypes != null && childObjectGridObjectTypes.IsModified)
            {
                ChildObjectGridObjectTypes = childObjectGridObjectTypes;
            }
        }
    }
}
