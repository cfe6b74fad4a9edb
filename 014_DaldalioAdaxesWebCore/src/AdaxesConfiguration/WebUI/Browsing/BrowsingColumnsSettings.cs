/*
 * Holds the columns available for browsing lists, the column layout for each grid component, and a
 * tag hash serialized as "$$tagHash". Null arrays become empty ones, and the arrays are exposed as
 * IReadOnlyList.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing
{
    public class BrowsingColumnsSettings
    {
        private string[] availableColumns;
        private ComponentListViewColumns[] columnsForComponents;
        private int tagHash;

        public BrowsingColumnsSettings(
            string[] availableColumns,
            ComponentListViewColumns[] columnsForComponents,
            int tagHash)
        {
            this.availableColumns = availableColumns ?? new string[0];
            this.columnsForComponents = columnsForComponents ?? new ComponentListViewColumns[0];
            // The hash is taken as given and is not computed from the columns here.
            this.tagHash = tagHash;
        }

        public IReadOnlyList<string> AvailableColumns
        {
            get { return availableColumns; }
        }

        public IReadOnlyList<ComponentListViewColumns> ColumnsForComponents
        {
            get { return columnsForComponents; }
        }

        [JsonProperty("$$tagHash")]
        public int TagHash
        {
            get { return this.tagHash; }
        }
    }
}
