/*
 * Holds two lists of quick select items, one for selecting and one for filtering. A null array
 * becomes an empty one, so neither list is ever null, and both are exposed as IReadOnlyList.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing
{
    public class QuickSelectFilterSettings
    {
        private QuickSelectFilterItem[] selectItems;
        private QuickSelectFilterItem[] filterItems;

        public QuickSelectFilterSettings(QuickSelectFilterItem[] selectItems, QuickSelectFilterItem[] filterItems)
        {
            this.selectItems = selectItems ?? new QuickSelectFilterItem[0];
            this.filterItems = filterItems ?? new QuickSelectFilterItem[0];
        }

        public IReadOnlyList<QuickSelectFilterItem> SelectItems
        {
            get { return selectItems; }
        }

        public IReadOnlyList<QuickSelectFilterItem> FilterItems
        {
            get { return filterItems; }
        }
    }
}
