/*
 * Legacy filter for child objects, read from XML, that can limit objects to a list of type names
 * and narrow them with an LDAP filter string. ToCriteriaSettings turns the enabled parts into a
 * CriteriaSettings through FromLegacySettings. A part is left out when its flag is off or its
 * value is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria.CriteriaParsing;


namespace Daldalio.Adaxes.Management.WebInterface.Common
{
    [Obsolete("Deprecated since Adaxes 2022. Use CriteriaSettings instead.")]
    public class ChildObjectsFilterSettings
    {
        #region Private fields

        private bool objectTypesEnabled;
        private string[] objectTypes;
        private bool showIndirectChildrenEnabled;
        private bool ldapFilterEnabled;
        private string ldapFilter;

        #endregion


        #region Public properties


        [XmlAttribute("objectTypesEnabled")]
        public bool ObjectTypesEnabled
        {
            get { return objectTypesEnabled; }
            set { objectTypesEnabled = value; }
        }

        [XmlArray("objectTypes", Namespace = "http://vendor.example/adaxes"), XmlArrayItem("add")]
        public string[] ObjectTypes
        {
            // Never returns null: a missing list is replaced by an empty array, and that array is
            // then kept in the field.
            get { return objectTypes ?? ( objectTypes = Array.Empty<string>() ); }
            set
            {
                // Drops null and empty names when the list is set, so ["user", "", null] is stored
                // as ["user"]. A null list stays null until the getter replaces it.
                objectTypes = value != null
                              ? value.Where(
                                  item => !string.IsNullOrEmpty(item)
                                ).ToArray()
                              : null;
            }
        }

        [XmlAttribute("showIndirectChildrenEnabled")]
        public bool ShowIndirectChildrenEnabled
        {
            get { return showIndirectChildrenEnabled; }
            set { showIndirectChildrenEnabled = value; }
        }

        [XmlAttribute("ldapFilterEnabled")]
        public bool LdapFilterEnabled
        {
            get { return ldapFilterEnabled; }
            set { ldapFilterEnabled = value; }
        }

        [XmlAttribute("ldapFilter")]
        public string LdapFilter
        {
            get { return ldapFilter; }
            set { ldapFilter = value; }
        }

        #endregion

        public CriteriaSettings ToCriteriaSettings()
        {
            var criteriaSettings = new CriteriaSettings();

            // Object type names are keyed case-insensitively, so "User" and "user" are the same
            // key; a name repeated in the stored list, in either case, collapses into one entry.
            var objectTypesCriteriaItems = new Dictionary<string, Directory.Criteria.CompoundCriteriaItem>(StringComparer.OrdinalIgnoreCase);

            if (this.ObjectTypesEnabled && this.ObjectTypes?.Length > 0)
            {
                foreach (var item in this.ObjectTypes)
                {
                    // A null value adds the type with no extra criteria of its own.
                    objectTypesCriteriaItems[item] = null;
                }
            }

            Directory.Criteria.Criteria filterCriteria = null;
            // When the flag is off or the filter is blank, nothing is parsed and null is passed on
            // for the filter.
            if (this.LdapFilterEnabled && !string.IsNullOrWhiteSpace(this.LdapFilter))
            {
                filterCriteria = CriteriaParser.ParseSafe(this.LdapFilter, new CriteriaParsingContext(false, true, ServiceContext.Instance));
            }

            // Both parts are handed over together, so an empty type map with a null filter still
            // yields a CriteriaSettings object rather than null.
            criteriaSettings.FromLegacySettings(objectTypesCriteriaItems, filterCriteria);

            return criteriaSettings;
        }
    }
}
