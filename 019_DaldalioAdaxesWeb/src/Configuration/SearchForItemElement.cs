using System.Collections.Specialized;
using System.Configuration;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Configuration
{
    /// <summary>
    /// One searchable object-type entry. ObjectTypes hands out a cached clone of the
    /// comma-separated attribute, so edits stay local until committed.
    /// </summary>
    public class SearchForItemElement : ConfigurationElement
    {
        private CommaDelimitedStringCollection objectTypes;

        /// <summary>
        /// <para>
        ///   Resource key of a localized string that specifies the title of the object type
        ///   represented by this element instance.
        /// </para>
        /// </summary>
        [ConfigurationProperty("titleResourceKey", IsRequired = false)]
        public string TitleResourceKey
        {
            get { return (string)this["titleResourceKey"]; }
            set { this["titleResourceKey"] = value; }
        }

        /// <summary>
        /// <para>
        ///   Hardcoded title of the object type represented by this element instance.
        /// </para>
        /// </summary>
        [ConfigurationProperty("title", IsRequired = false)]
        public string Title
        {
            get { return (string)this["title"]; }
            set { this["title"] = value; }
        }

        /// <summary>
        /// Parsed from a comma-separated attribute, for example "user,group" gives two entries. An
        /// empty attribute gives an empty collection.
        /// </summary>
        [ConfigurationProperty("objectTypes", IsRequired = true, DefaultValue = "")]
        [TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
        [ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
        public StringCollection ObjectTypes
        {
            get
            {
                // The clone is built once and reused. Later changes to the underlying attribute
                // are not reflected after the first read.
                if (this.objectTypes == null)
                {
                    CommaDelimitedStringCollection types = this["objectTypes"] as CommaDelimitedStringCollection;
                    // A missing or unparsable value becomes an empty collection, so callers never
                    // receive null.
                    if (types == null)
                    {
                        types = new CommaDelimitedStringCollection();
                    }

                    // The clone is edited by callers. Its changes reach the attribute only through
                    // EnsureObjectTypesAreCommitted.
                    this.objectTypes = types.Clone();
                }

                return this.objectTypes;
            }

            // Private so that only the commit step writes the attribute back.
            private set { this["objectTypes"] = value; }
        }

        /// <summary>
        /// Indicates whether this object type should be available in the simple search.
        /// </summary>
        [ConfigurationProperty("visibleForSimpleSearch", DefaultValue = true)]
        public bool VisibleForSimpleSearch
        {
            get { return (bool)this["visibleForSimpleSearch"]; }
            set { this["visibleForSimpleSearch"] = value; }
        }

        /// <summary>
        /// Indicates whether this object type should be the default selection in the simple search.
        /// </summary>
        [ConfigurationProperty("defaultForSimpleSearch", DefaultValue = false)]
        public bool DefaultForSimpleSearch
        {
            get { return (bool)this["defaultForSimpleSearch"]; }
            set { this["defaultForSimpleSearch"] = value; }
        }

        /// <summary>
        /// Indicates whether this object type should be available in the quick search.
        /// </summary>
        [ConfigurationProperty("visibleForQuickSearch", DefaultValue = true)]
        public bool VisibleForQuickSearch
        {
            get { return (bool)this["visibleForQuickSearch"]; }
            set { this["visibleForQuickSearch"] = value; }
        }

        /// <summary>
        /// Indicates whether this object type should be the default selection in the quick search.
        /// </summary>
        [ConfigurationProperty("defaultForQuickSearch", DefaultValue = false)]
        public bool DefaultForQuickSearch
        {
            get { return (bool)this["defaultForQuickSearch"]; }
            set { this["defaultForQuickSearch"] = value; }
        }

        /// <summary>
        /// Indicates whether this object type should be available in the search panel that is invoked
        /// by clicking a letter in the alphabet.
        /// </summary>
        [ConfigurationProperty("visibleForAlphabeticalSearch", DefaultValue = true)]
        public bool VisibleForAlphabeticalSearch
        {
            get { return (bool)this["visibleForAlphabeticalSearch"]; }
            set { this["visibleForAlphabeticalSearch"] = value; }
        }

        /// <summary>
        /// Indicates whether this object type should be the default selection in the search panel that is invoked
        /// by clicking a letter in the alphabet.
        /// </summary>
        [ConfigurationProperty("defaultForAlphabeticalSearch", DefaultValue = false)]
        public bool DefaultForAlphabeticalSearch
        {
            get { return (bool)this["defaultForAlphabeticalSearch"]; }
            set { this["defaultForAlphabeticalSearch"] = value; }
        }

        /// <summary>
        /// Edits to the cached clone do not touch the attribute, so they are checked here. Without
        /// this, a change made only to object types would not be detected as a modification.
        /// </summary>
        protected override bool IsModified()
        {
            if (objectTypes != null && objectTypes.IsModified)
            {
                return true;
            }

            return base.IsModified();
        }

        protected override void Unmerge(
            ConfigurationElement sourceElement,
            ConfigurationElement parentElement,
            ConfigurationSaveMode saveMode)
        {
            var source = sourceElement as SearchForItemElement;
            var parent = parentElement as SearchForItemElement;

            // Both elements must write their cached object types back first. Otherwise Unmerge
            // compares stale attribute values and can drop the edits.
            source?.EnsureObjectTypesAreCommitted();
            parent?.EnsureObjectTypesAreCommitted();

            base.Unmerge(sourceElement, parentElement, saveMode);
        }

        protected override bool SerializeElement(System.Xml.XmlWriter writer, bool serializeCollectionKey)
        {
            // Commits cached edits so the serialized attribute matches what callers see.
            EnsureObjectTypesAreCommitted();

            return base.SerializeElement(writer, serializeCollectionKey);
        }

        /// <summary>
        /// Writes changes made to the cached collection back into the attribute. Does nothing if
        /// nothing was read or changed.
        /// </summary>
        private void EnsureObjectTypesAreCommitted()
        {
            // Writes changes made to the cached collection instance back to the attribute.
            if (objectTypes != null && objectTypes.IsModified)
            {
                this.ObjectTypes = objectTypes;
            }
        }
    }
}
