/*
 * Immutable filter settings for listing child objects: a switch with a list of object types, a
 * switch for indirect children, and a switch with an LDAP filter string. The constructor copies
 * the incoming type names into a new list and drops null and empty names. It then wraps the list
 * read-only, so ObjectTypes is never null and cannot be changed through this class.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class ChildObjectsFilterSettings
    {
        #region Private Fields

        private readonly bool objectTypesEnabled;
        /// <summary>
        /// Non-null after construction, but it may be empty.
        /// </summary>
        private readonly ReadOnlyCollection<string> objectTypes;

        private readonly bool showIndirectChildrenEnabled;

        private readonly bool ldapFilterEnabled;
        private readonly string ldapFilter;

        #endregion

        #region ctor

        /// <summary>
        /// Child objects filter config
        /// </summary>
        public ChildObjectsFilterSettings(
            bool objectTypesEnabled,
            string[] objectTypes,
            bool showIndirectChildrenEnabled,
            bool ldapFilterEnabled,
            string ldapFilter)
        {
            this.objectTypesEnabled = objectTypesEnabled;
            // A fresh list separates the stored types from the caller's array, so later edits to
            // that array do not show here.
            var objectTypesList = new List<string>();
            // A null array gives an empty collection, not null.
            if (objectTypes != null)
            {
                foreach (var objectType in objectTypes)
                {
                    // Null and empty entries are dropped while duplicates and order are kept; for
                    // example {"user", "", null, "user"} becomes ["user", "user"].
                    if (!string.IsNullOrEmpty(objectType))
                        objectTypesList.Add(objectType);
                }
            }
            this.objectTypes = new ReadOnlyCollection<string>(objectTypesList);
            this.showIndirectChildrenEnabled = showIndirectChildrenEnabled;
            this.ldapFilterEnabled = ldapFilterEnabled;
            // Stored as given, whatever ldapFilterEnabled is.
            this.ldapFilter = ldapFilter;
        }

        #endregion

        #region Public Properties

        public bool ObjectTypesEnabled
        {
            get { return this.objectTypesEnabled; }
        }

        public ReadOnlyCollection<string> ObjectTypes
        {
            get { return this.objectTypes; }
        }

        public bool ShowIndirectChildrenEnabled
        {
            get { return this.showIndirectChildrenEnabled; }
        }

        public bool LdapFilterEnabled
        {
            get { return this.ldapFilterEnabled; }
        }

        public string LdapFilter
        {
            get { return this.ldapFilter; }
        }

        #endregion
    }
}
