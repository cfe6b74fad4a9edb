/*
 * Holds child-object filter settings: a type list with its switch, a flag for indirect children,
 * and an LDAP filter string with its own switch. The constructor copies the incoming types into a
 * new list without null or empty entries and wraps it read-only. ObjectTypes is therefore never
 * null and cannot be changed through this class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    [Serializable]
    public class ChildObjectsFilterSettings
    {
        private readonly bool objectTypesEnabled;
        private readonly ReadOnlyCollection<string> objectTypes;
        private readonly bool showIndirectChildrenEnabled;
        private readonly bool ldapFilterEnabled;
        private readonly string ldapFilter;

        public ChildObjectsFilterSettings(bool objectTypesEnabled, string[] objectTypes, bool showIndirectChildrenEnabled, bool ldapFilterEnabled, string ldapFilter)
        {
            this.objectTypesEnabled = objectTypesEnabled;

            // Example: objectTypes {"user", null, "", "group"} yields ObjectTypes ["user",
            // "group"], and a null array yields an empty collection. Duplicates and entries of
            // only spaces are kept.
            var validObjectTypes = new List<string>();
            if (objectTypes != null)
            {
                foreach (var objectType in objectTypes)
                {
                    if (!string.IsNullOrEmpty(objectType))
                    {
                        validObjectTypes.Add(objectType);
                    }
                }
            }

            this.objectTypes = new ReadOnlyCollection<string>(validObjectTypes);

            this.showIndirectChildrenEnabled = showIndirectChildrenEnabled;
            this.ldapFilterEnabled = ldapFilterEnabled;
            // Stored independently of ldapFilterEnabled, so a filter string is kept even when the
            // flag is false, and null is allowed.
            this.ldapFilter = ldapFilter;
        }

        public bool ObjectTypesEnabled
        {
            get
            {
                return objectTypesEnabled;
            }
        }

        public ReadOnlyCollection<string> ObjectTypes
        {
            get
            {
                return objectTypes;
            }
        }

        public bool ShowIndirectChildrenEnabled
        {
            get
            {
                return showIndirectChildrenEnabled;
            }
        }

        public bool LdapFilterEnabled
        {
            get
            {
                return ldapFilterEnabled;
            }
        }

        public string LdapFilter
        {
            get
            {
                return ldapFilter;
            }
        }
    }
}
