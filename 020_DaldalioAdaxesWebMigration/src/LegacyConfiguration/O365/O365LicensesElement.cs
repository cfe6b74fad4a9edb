/*
 * Configuration element for license display, holding enabled and showSpecified flags and a
 * comma-delimited visibleLicenses list. The list is read once into a cached clone that callers may
 * edit. Those edits reach the stored attribute only when EnsureFieldsAreCommitted runs, which
 * serialization and unmerge call first. IsModified also reports a modified cache, so a save
 * notices pending edits.
 */
using System.Collections.Specialized;
using System.Configuration;
using System.ComponentModel;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.O365
{
    /// <summary>
    /// Defines the configuration schema for O365 Licenses.
    /// </summary>
    public class O365LicensesElement : ConfigurationElement
	{
        /// <summary>
        /// Editable clone of the visibleLicenses value; it stays null until the getter first runs.
        /// </summary>
        private CommaDelimitedStringCollection _visibleLicenses;

        /// <summary>
        /// Gets whether the O365 licenses are enabled.
        /// </summary>
        [ConfigurationProperty("enabled", DefaultValue = true)]
        public bool Enabled
        {
            get { return (bool)this["enabled"]; }
            set { this["enabled"] = value; }
        }

        /// <summary>
        /// Gets whether only the specified licenses will be shown.
        /// </summary>
        [ConfigurationProperty("showSpecified", DefaultValue = false)]
        public bool ShowSpecified
        {
            get { return (bool)this["showSpecified"]; }
            set { this["showSpecified"] = value; }
        }


        /// <summary>
        /// Gets visible licenses.
        /// </summary>
        [ConfigurationProperty("visibleLicenses", DefaultValue = "")]
        [ConfigurationCollection(typeof(CommaDelimitedStringCollection))]
        [TypeConverter(typeof(CommaDelimitedStringCollectionConverter))]
        public StringCollection VisibleLicenses
        {
            get
            {
                if (_visibleLicenses == null)
                {
                    CommaDelimitedStringCollection value = (CommaDelimitedStringCollection)this["visibleLicenses"];
                    // A missing value falls back to an empty collection, so the getter never
                    // returns null.
                    if (value == null)
                    {
                        value = new CommaDelimitedStringCollection();
                    }
                    // Cloning keeps edits out of the stored value until they are committed.
                    _visibleLicenses = value.Clone();
                }
                return _visibleLicenses;
            }
            private set
            {
                this["visibleLicenses"] = value;
            }
        }

        private void EnsureFieldsAreCommitted()
        {
            // Writes back only a cache that exists and was changed; a list that was never read
            // leaves the attribute as stored.
            if (_visibleLicenses != null && _visibleLicenses.IsModified)
            {
                this.VisibleLicenses = _visibleLicenses;
            }
        }

        protected override bool IsModified()
        {
            if (_visibleLicenses != null && _visibleLicenses.IsModified)
            {
                return true;
            }

            return base.IsModified();
        }

        protected override bool SerializeElement(System.Xml.XmlWriter writer, bool serializeCollectionKey)
        {
            // Committing first makes the written XML carry the edited list instead of the stale
            // attribute.
            EnsureFieldsAreCommitted();

            return base.SerializeElement(writer, serializeCollectionKey);
        }

        protected override void Unmerge(ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode)
        {
            O365LicensesElement credentialsElement = sourceElement as O365LicensesElement;
            O365LicensesElement parent = parentElement as O365LicensesElement;

            // Both source and parent commit their caches so the base comparison sees their current
            // lists.
            if (credentialsElement != null)
                credentialsElement.EnsureFieldsAreCommitted();
            if (parent != null)
                parent.EnsureFieldsAreCommitted();

            base.Unmerge(sourceElement, parentElement, saveMode);
        }
    }
}
