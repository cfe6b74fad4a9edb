/*
 * Holds a column, group and sort layout with a flag for whether it replaces the defaults, plus a
 * hash of that layout serialized as "$$tagHash". The hash is computed in the constructor and again
 * whenever the internal setter replaces the layout, so TagHash tracks CustomizedValue.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListView;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    /// <summary>
    /// Represents the column, group and sort settings.
    /// </summary>
    public class ColumnSettingsCustomization
    {
        private readonly bool overrideDefaults;
        private ListViewColumns customizedValue;
        private int tagHash;

        public ColumnSettingsCustomization(bool overrideDefaults, ListViewColumns customizedValue)
        {
            // A layout is required only when overriding; with overrideDefaults false, null is
            // accepted and hashes to 0.
            if (overrideDefaults && customizedValue == null)
                throw new ArgumentNullException("customizedValue");

            this.overrideDefaults = overrideDefaults;
            this.customizedValue = customizedValue;
            this.tagHash = CalculateTagHash(customizedValue);
        }

        public bool OverrideDefaults
        {
            get { return overrideDefaults; }
        }

        public ListViewColumns CustomizedValue
        {
            get { return customizedValue; }
            internal set
            {
                customizedValue = value;
                tagHash = CalculateTagHash(value);
            }
        }

        [JsonProperty("$$tagHash")]
        public int TagHash
        {
            get { return tagHash; }
        }

        private static int CalculateTagHash(ListViewColumns customizedValue)
        {
            if (customizedValue == null)
                return 0;

            var hashValue = 0;
            // Each visible column hash is weighted by its 1-based position, so order counts: for
            // columns A, B the result is h(A)*1 ^ h(B)*2.
            for (var i = 0; i < customizedValue.VisibleColumns.Count; ++i)
                hashValue ^= Fnv32.GetHash(customizedValue.VisibleColumns[i])*(i + 1);

            if (customizedValue.GroupBy != null)
                hashValue ^= Fnv32.GetHash(customizedValue.GroupBy.Column)*397;

            if (customizedValue.SortBy != null)
            {
                hashValue ^= customizedValue.SortBy.Direction.GetHashCode()*297;
                hashValue ^= Fnv32.GetHash(customizedValue.SortBy.Column)*197;
            }

            return hashValue;
        }
    }
}
