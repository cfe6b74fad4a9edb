/*
 * Pairs an override flag with an optional column layout and a hash of that layout. The constructor
 * and the internal CustomizedValue setter both recompute the hash, so TagHash always reflects the
 * current layout. Json.NET writes the hash under the name $$tagHash.
 */
using System;

using Newtonsoft.Json;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    public class ColumnSettingsCustomization
    {
        private readonly bool overrideDefaults;

        private ListViewColumns customizedValue;
        private int tagHash;

        public ColumnSettingsCustomization(bool overrideDefaults, ListViewColumns customizedValue)
        {
            // A null layout is allowed only when overrideDefaults is false; true with null throws
            // ArgumentNullException.
            if (overrideDefaults && customizedValue == null)
            {
                throw new ArgumentNullException("customizedValue");
            }

            this.overrideDefaults = overrideDefaults;
            this.customizedValue = customizedValue;

            this.tagHash = CalculateTagHash(customizedValue);
        }

        public bool OverrideDefaults
        {
            get
            {
                return this.overrideDefaults;
            }
        }

        public ListViewColumns CustomizedValue
        {
            get
            {
                return this.customizedValue;
            }

            internal set
            {
                this.customizedValue = value;
                this.tagHash = CalculateTagHash(value);
            }
        }

        [JsonProperty("$$tagHash")]
        public int TagHash
        {
            get
            {
                return this.tagHash;
            }
        }

        /// <summary>
        /// XORs each visible column's FNV hash times its 1-based position, so reordering the same
        /// columns changes the result. It then mixes in the group-by column, sort direction and
        /// sort column with multipliers 397, 297 and 197. Null, or a layout with no columns,
        /// grouping or sorting, yields 0. Example: columns A, B give Fnv(A)*1 ^ Fnv(B)*2.
        /// </summary>
        private static int CalculateTagHash(ListViewColumns customizedValue)
        {
            if (customizedValue == null)
            {
                return 0;
            }

            int tagHash = 0;

            for (int i = 0; i < customizedValue.VisibleColumns.Count; i++)
            {
                tagHash = tagHash ^ (Fnv32.GetHash(customizedValue.VisibleColumns[i]) * (i + 1));
            }

            if (customizedValue.GroupBy != null)
            {
                tagHash = tagHash ^ (Fnv32.GetHash(customizedValue.GroupBy.Column) * 397);
            }

            if (customizedValue.SortBy != null)
            {
                tagHash = tagHash ^ (customizedValue.SortBy.Direction.GetHashCode() * 297);
                tagHash = tagHash ^ (Fnv32.GetHash(customizedValue.SortBy.Column) * 197);
            }

            return tagHash;
        }
    }
}
