namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration
{
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Configuration;
    using System.Xml;

    /// <summary>
    /// Represents the configuration section of the browse active directory configuration element.
    /// </summary>
    public class BrowseActiveDirectorySettingsElement : ConfigurationElement
    {
        /// <summary>
        /// Cached working copies handed out by the getters. Edits go to these copies, not to the
        /// stored value, until EnsureCollectionsAreCommited writes them back.
        /// </summary>
        private CommaDelimitedStringCollection browseTreeViewObjectTypes = null;
        private CommaDelimitedStringCollection childObjectGridObjectTypes = null;

        #region Properties

        /// <summary>
        /// Gets or sets value indicating whether to display the browse Active Directory node.
        /// </summary>
        [ConfigurationProperty("displayBrowseActiveDirectoryNode", DefaultValue = true)]
        public bool DisplayBrowseActiveDirectoryNode
        {
            get { return (bool)this["displayBrowseActiveDirectoryNode"]; }
            set { this["displayBrowseActiveDirectoryNode"] = value; }
        }

        /// <summary>
        /// Gets or sets value indicating whether to display the browse business units node.
        /// </summary>
        [ConfigurationProperty("displayBrowseBusinessUnitsNode", DefaultValue = true)]
        public bool DisplayBrowseBusinessUnitsNode
        {
            get { return (bool)this["displayBrowseBusinessUnitsNode"]; }
            set { this["displayBrowseBusinessUnitsNode"] = value; }
        }

        /// <summary>
        /// Gets or sets whether to display the browse controls on the navigation panel instead of the main content area.
        /// </summary>
        [ConfigurationProperty("displayBrowseControlsOnNavigationPanel", DefaultValue = true)]
        public bool DisplayBrowseControlsOnNavigationPanel
        {
            get { return (bool)this["displayBrowseControlsOnNavigationPanel"]; }
            set { this["displayBrowseControlsOnNavigationPanel"] = value; }
        }

        /// <summary>
        /// Gets or sets the maximum number of objects to return to the tree view in the browse UI.
        /// </summary>
        /// <value>The browse tree view size limit.</value>
        [ConfigurationProperty("browseTreeViewSizeLimit", DefaultValue = 200)]
        public int BrowseTreeViewSizeLimit
        {
            // Defaults to 200 objects when the attribute is absent.
            get { return (int)this["browseTreeViewSizeLimit"]; }
            set { this["browseTreeViewSizeLimit"] = value; }
        }

        /// <summary>
        /// Gets the collection of object types that should be displayed in the tree view.
        /// </summary>
        [ConfigurationProperty("browseTreeViewObjectTypes")]
        [ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
        [TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
        public StringCollection BrowseTreeViewObjectTypes
        {
            get
            {
                if (this.browseTreeViewObjectTypes == null)
                {
                    CommaDelimitedStringCollection collection = (CommaDelimitedStringCollection)this["browseTreeViewObjectTypes"];
                    // Falls back to an empty collection, so the getter never returns null.
                    if (collection == null)
                    {
                        collection = new CommaDelimitedStringCollection();
                    }

                    // The clone detaches the returned list from the stored value. Changes reach
                    // the configuration only through EnsureCollectionsAreCommited.
                    this.browseTreeViewObjectTypes = collection.Clone();
                }

                return this.browseTreeViewObjectTypes;
            }

            // Used only by EnsureCollectionsAreCommited to store the edited copy.
            private set { this["browseTreeViewObjectTypes"] = value; }
        }

        /// <summary>
        /// Gets the collection of object types that should be displayed in the child object grid.
        /// </summary>
        [ConfigurationProperty("childObjectGridObjectTypes")]
        [ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
        [TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
        public StringCollection ChildObjectGridObjectTypes
        {
            get
            {
                if (this.childObjectGridObjectTypes == null)
                {
                    // Same caching as BrowseTreeViewObjectTypes: read once, clone, then hand out
                    // the copy.
                    CommaDelimitedStringCollection collection = (CommaDelimitedStringCollection)this["childObjectGridObjectTypes"];
                    if (collection == null)
                    {
                        collection = new CommaDelimitedStringCollection();
                    }

                    this.childObjectGridObjectTypes = collection.Clone();
                }

                return this.childObjectGridObjectTypes;
            }
            private set { this["childObjectGridObjectTypes"] = value; }
        }
        #endregion Properties

        #region Overrides

        /// <inheritDoc />
        protected override bool IsModified()
        {
            // Pending edits in a cached copy count as a change. Otherwise saving would treat the
            // element as unchanged and drop them.
            if (this.browseTreeViewObjectTypes != null && this.browseTreeViewObjectTypes.IsModified)
            {
                return true;
            }

            if (this.childObjectGridObjectTypes != null && this.childObjectGridObjectTypes.IsModified)
            {
                return true;
            }

            return base.IsModified();
        }

        /// <inheritDoc />
        protected override bool SerializeElement(XmlWriter writer, bool serializeCollectionKey)
        {
            // Copies pending edits into the stored values first, so the written XML includes them.
            this.EnsureCollectionsAreCommited();
            return base.SerializeElement(writer, serializeCollectionKey);
        }

        /// <inheritDoc />
        protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode)
        {
            // Unmerge compares this element against its parent to decide what to write. Both sides
            // must commit their cached copies first, or the comparison uses stale stored values.
            BrowseActiveDirectorySettingsElement sourceConfigElement = sourceElement as BrowseActiveDirectorySettingsElement;
            BrowseActiveDirectorySettingsElement parentConfigElement = parentElement as BrowseActiveDirectorySettingsElement;

            if (sourceConfigElement != null)
            {
                sourceConfigElement.EnsureCollectionsAreCommited();
            }

            if (parentConfigElement != null)
            {
                parentConfigElement.EnsureCollectionsAreCommited();
            }

            base.Unmerge(sourceElement, parentElement, saveMode);
        }
        #endregion Overrides

        /// <summary>
        /// Writes back only copies that were read and then changed. Collections never read keep
        /// their stored value untouched.
        /// </summary>
        private void EnsureCollectionsAreCommited()
        {
            if (this.browseTreeViewObjectTypes != null && this.browseTreeViewObjectTypes.IsModified)
            {
                // Assigning through the setter stores the cached copy itself, so cache and stored
                // value become the same instance.
                this.BrowseTreeViewObjectTypes = this.browseTreeViewObjectTypes;
            }

            if (this.childObjectGridObjectTypes != null && this.childObjectGridObjectTypes.IsModified)
            {
                this.ChildObjectGridObjectTypes = this.childObjectGridObjectTypes;
            }
        }
    }
}
