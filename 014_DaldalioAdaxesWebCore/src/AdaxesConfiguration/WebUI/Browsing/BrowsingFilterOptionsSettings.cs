/*
 * Browsing filter options: the object types to show, plus a switch with a filter string. The
 * constructor copies the types into a read-only collection and drops entries with a null or empty
 * ObjectType.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Browsing
{
    public class BrowsingFilterOptionsSettings
    {
        private ReadOnlyCollection<BrowsingObjectTypeSettings> objectTypes;
        private readonly bool filterEnabled;
        private readonly string filter;

        public BrowsingFilterOptionsSettings(BrowsingObjectTypeSettings[] objectTypes, bool filterEnabled, string filter)
        {
            var objectTypeList = new List<BrowsingObjectTypeSettings>();
            if (objectTypes != null)
            {
                foreach (var objectType in objectTypes)
                {
                    // Only entries whose ObjectType is null or empty are dropped; duplicates and
                    // order are kept.
                    if (!string.IsNullOrEmpty(objectType.ObjectType))
                        objectTypeList.Add(objectType);
                }
            }
            // The wrapper sits over a private list, so ObjectTypes cannot be changed through it
            // and is empty, not null, for a null array.
            this.objectTypes = new ReadOnlyCollection<BrowsingObjectTypeSettings>(objectTypeList);
            this.filterEnabled = filterEnabled;
            this.filter = filter;
        }

        public ReadOnlyCollection<BrowsingObjectTypeSettings> ObjectTypes
        {
            get { return objectTypes; }
        }

        public bool FilterEnabled
        {
            get { return filterEnabled; }
        }

        public string Filter
        {
            get { return filter; }
        }
    }
}
