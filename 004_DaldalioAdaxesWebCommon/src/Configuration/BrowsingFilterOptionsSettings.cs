/*
 * Holds immutable, serializable browsing filter options: the object types to list, whether
 * filtering is on, and the filter text. The constructor copies the supplied object types into a
 * new list and drops entries whose ObjectType is null or empty, so the exposed collection holds
 * only entries with a type name.
 */
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.Browsing;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    [Serializable]
	public class BrowsingFilterOptionsSettings
    {
        #region Fields

        private readonly ReadOnlyCollection<BrowsingObjectTypeSettings> objectTypes;
		private readonly bool filterEnabled;
        private readonly string filter;
        
        #endregion

        #region Constructors

        public BrowsingFilterOptionsSettings(BrowsingObjectTypeSettings[] objectTypes, bool filterEnabled, string filter)
        {
            // The copy is built in a fresh list, so later changes to the caller's array do not
            // reach ObjectTypes. A null array gives an empty collection.
            var objtypes = new List<BrowsingObjectTypeSettings>();

            if (objectTypes != null)
            foreach (BrowsingObjectTypeSettings type in objectTypes)
            {
                if (!String.IsNullOrEmpty(type.ObjectType))
                {
                    objtypes.Add(type);
                }
            }

        	this.objectTypes = new ReadOnlyCollection<BrowsingObjectTypeSettings>(objtypes);
			this.filterEnabled = filterEnabled;
        	// The filter is stored as passed and may be null. It is not checked against
        	// filterEnabled, so text can be present while filtering is off.
        	this.filter = filter;
        }

        #endregion

        #region Properties

        public ReadOnlyCollection<BrowsingObjectTypeSettings> ObjectTypes { get { return this.objectTypes; } }

		public bool FilterEnabled { get { return filterEnabled; } }

        public string Filter { get { return filter; } }

        #endregion
    }
}
