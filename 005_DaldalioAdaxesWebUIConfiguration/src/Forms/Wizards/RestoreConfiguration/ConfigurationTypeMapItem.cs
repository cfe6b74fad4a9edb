using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.RestoreConfiguration
{
    /// <summary>
    /// One row of the restore map: a configuration found in the backup (Src) and the
    /// configuration and web site it is restored to (Dst).
    /// </summary>
    internal class ConfigurationTypeMapItem
    {
        public ConfigurationTypeMapItem()
        {
        }

        /// <summary>
        /// A row restoring the backup's configuration named by the key to the configuration named by the value.
        /// </summary>
        public ConfigurationTypeMapItem(KeyValuePair<string, string> sourceToDestination)
        {
            SrcId = sourceToDestination.Key;
            DstId = sourceToDestination.Value;
        }

        public bool Checked { get; set; }

        public string SrcId { get; set; }

        public string SrcDesignation { get; set; }

        public long SrcSiteId { get; set; }

        public string SrcVDirName { get; set; }

        public string DstId { get; set; }

        public long DstSiteId { get; set; }

        /// <summary>
        /// Copies of the given items, so the pages can edit the map without changing the wizard's.
        /// </summary>
        public static List<ConfigurationTypeMapItem> Clone(IEnumerable<ConfigurationTypeMapItem> items)
        {
            return items.Select(i => (ConfigurationTypeMapItem)i.MemberwiseClone()).ToList();
        }
    }
}
