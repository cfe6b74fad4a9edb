/*
 * Holds one row of a mapping from a source configuration to a destination: whether the row is
 * selected, the source name and the destination item. The DestinationConfig setter turns null and
 * both placeholder kinds into null, but the constructor stores its argument as given. Clones are
 * shallow copies, so copies share the same destination item object.
 */
#pragma warning disable IDE1006

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    using System.Linq;
    using System.Collections.Generic;

    public class ConfigurationMapItem
    {
        private bool isChecked;
        private string sourceConfigName;
        private DestinationConfigItem destinationConfig;


        internal ConfigurationMapItem(bool isChecked, string sourceConfigName, DestinationConfigItem destinationConfig)
        {
            this.isChecked = isChecked;
            this.sourceConfigName = sourceConfigName;
            this.destinationConfig = destinationConfig;
        }

        public bool Checked
        {
            get { return this.isChecked; }
            set { this.isChecked = value; }
        }

        public string SourceConfigName
        {
            get { return this.sourceConfigName; }
            set { this.sourceConfigName = value; }
        }

        public DestinationConfigItem DestinationConfig
        {
            get { return this.destinationConfig; }
            set
            {
                // Example: assigning the result of CreateNewItemInstance leaves DestinationConfig
                // null, so this setter never keeps a placeholder.
                if (value == null || value.IsNewItem || value.IsEmptyItem)
                {
                    this.destinationConfig = null;
                    return;
                }

                this.destinationConfig = value;
            }
        }

        //
        // internals
        //

        internal static ConfigurationMapItem Clone(ConfigurationMapItem item)
        {
            return (ConfigurationMapItem)item.MemberwiseClone();
        }

        internal static List<ConfigurationMapItem> Clone(IEnumerable<ConfigurationMapItem> items)
        {
            // Returns a new list of separate row copies; changing a copy's Checked flag does not
            // affect the original.
            return items.Select(Clone).ToList();
        }
    }
}
