/*
 * Represents a target configuration in one of four forms: a wrapper around an existing
 * configuration object, a named configuration that does not exist yet and must be created, an
 * empty placeholder, or a new-item placeholder. Each property derives its value from the item's
 * form. Placeholders give empty names and ids, and uncreated items get a trailing asterisk and
 * report MustBeCreated. Existing items take their id from the wrapped object.
 */
namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
    using Daldalio.Adaxes.Web.Migration.UI.Resources;

    public class DestinationConfigItem
    {
        /// <summary>
        /// Null for uncreated items and for both placeholders; whether it is set is what tells an
        /// existing item from one that must be created.
        /// </summary>
        private IAdmWebUITypeConfiguration config;
        private bool isEmptyItem;
        private bool isNewItem;

        private string configName;
        private string configDisplayName;
        private bool currentComputerOnly;

        public DestinationConfigItem(IAdmWebUITypeConfiguration config)
        {
            if (config == null)
            {
                throw new System.ArgumentNullException(nameof(config));
            }

            this.config = config;

            // The name comes from the CN attribute; the display name falls back to CN when the
            // object's DisplayName is empty.
            this.configName = (string)config.Get("CN");
            this.configDisplayName = DestinationConfigItem.BuildConfigDisplayName(config);
        }

        // for unexisted items
        public DestinationConfigItem(string configName, string configDisplayName, bool currentComputerOnly)
        {
            if (string.IsNullOrEmpty(configName))
            {
                // An empty name throws as well, as ArgumentNullException.
                throw new System.ArgumentNullException(nameof(configName));
            }

            this.configName = configName;
            this.configDisplayName = configDisplayName;

            // Only this constructor sets the flag; every other form leaves it false.
            this.currentComputerOnly = currentComputerOnly;
        }

        private DestinationConfigItem()
        {
        }

        public static DestinationConfigItem CreateEmptyInstance()
        {
            // Placeholders leave configName and configDisplayName null; ConfigName and DisplayName
            // return empty text or the new-item text for them instead.
            return new DestinationConfigItem { config = null, isEmptyItem = true };
        }

        public static DestinationConfigItem CreateNewItemInstance()
        {
            return new DestinationConfigItem { config = null, isNewItem = true };
        }

        private static string BuildConfigDisplayName(IAdmWebUITypeConfiguration config)
        {
            if (config == null)
            {
                return string.Empty;
            }

            string displayName = config.DisplayName;
            if (!string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }

            return (string)config.Get("CN");
        }

        public bool IsEmptyItem
        {
            get
            {
                return this.isEmptyItem;
            }
        }

        public bool IsNewItem
        {
            get
            {
                return this.isNewItem;
            }
        }

        public DestinationConfigItem Self
        {
            get { return this; }
        }

        public IAdmWebUITypeConfiguration Config
        {
            get
            {
                return this.config;
            }
        }

        public string ConfigName
        {
            get
            {
                if (this.IsNewItem || this.IsEmptyItem)
                {
                    return string.Empty;
                }

                return this.configName;
            }
        }

        public string DisplayName
        {
            get
            {
                if (this.IsNewItem)
                {
                    // The new-item placeholder shows the localized menu text, and the empty
                    // placeholder shows nothing.
                    return Strings.NewMenuText;
                }

                if (this.IsEmptyItem)
                {
                    return string.Empty;
                }

                string displayName;

                if (!string.IsNullOrEmpty(this.configDisplayName))
                {
                    displayName = this.configDisplayName;
                }
                else
                {
                    displayName = this.configName;
                }

                if (this.config == null)
                {
                    // No wrapped config means the item is not created yet, so an asterisk is
                    // added: configName "Sales" with no display name gives "Sales*".
                    return $"{displayName}*";
                }

                return displayName;
            }
        }

        /// <summary>
        /// The stored display name, with no fallback and no asterisk; it is null for placeholders
        /// and may be null for uncreated items.
        /// </summary>
        public string RawDisplayName { get { return this.configDisplayName; } }

        public string UniqueId
        {
            get
            {
                if (this.IsNewItem || this.IsEmptyItem)
                {
                    return string.Empty;
                }

                if (this.config != null)
                {
                    // Existing items are identified by WebUITypeId and uncreated ones by their
                    // name, so the two forms draw their ids from different sources.
                    return this.config.WebUITypeId;
                }

                return this.configName;
            }
        }

        public bool MustBeCreated
        {
            get
            {
                if (this.IsNewItem || this.IsEmptyItem)
                {
                    return false;
                }

                // True only for a named item with no wrapped config, which only the second
                // constructor builds.
                return this.config == null;
            }
        }

        public bool CurrentComputerOnly { get { return this.currentComputerOnly; } }
    }
}
