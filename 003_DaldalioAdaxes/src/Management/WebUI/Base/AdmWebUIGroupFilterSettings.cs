/*
 * Holds group search options for the web UI as plain XML attributes. It has four group-scope
 * flags, two group-type flags and a raw LDAP filter, each behind its own enable switch. Every
 * property is a direct field accessor with no checks, so a new instance has every flag false and a
 * null filter. Nothing here combines the flags into a query; whoever reads the settings must
 * interpret them together.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.Base
{
    [System.Serializable]
    public class AdmWebUIGroupFilterSettings : IAdmWebUIGroupFilterSettings
    {
        /// <summary>
        /// Master switch for the scope and type flags below; they keep their values when it is off.
        /// </summary>
        private bool groupTypeFilterEnabled;
        private bool searchForLocalGroupsEnabled;
        private bool searchForGlobalGroupsEnabled;
        private bool searchForUniversalGroupsEnabled;
        private bool searchForSecurityGroupsEnabled;
        private bool searchForDistributionGroupsEnabled;
        /// <summary>
        /// The filter text is stored whether or not this flag is set, so turning the flag off does
        /// not clear LdapFilter.
        /// </summary>
        private bool ldapFilterEnabled;
        /// <summary>
        /// Kept as given, with no syntax check, and may be null or empty.
        /// </summary>
        private string ldapFilter;

        /// <summary>
        /// Attribute names are what saved XML is matched against, so renaming one makes older data
        /// load as false.
        /// </summary>
        [XmlAttribute("groupTypeFilterEnabled")]
        public bool GroupTypeFilterEnabled
        {
            get { return groupTypeFilterEnabled; }
            set { groupTypeFilterEnabled = value; }
        }
        [XmlAttribute("searchForLocalGroupsEnabled")]
        public bool SearchForLocalGroupsEnabled
        {
            get { return searchForLocalGroupsEnabled; }
            set { searchForLocalGroupsEnabled = value; }
        }
        [XmlAttribute("searchForGlobalGroupsEnabled")]
        public bool SearchForGlobalGroupsEnabled
        {
            get { return searchForGlobalGroupsEnabled; }
            set { searchForGlobalGroupsEnabled = value; }
        }
        [XmlAttribute("searchForUniversalGroupsEnabled")]
        public bool SearchForUniversalGroupsEnabled
        {
            get { return searchForUniversalGroupsEnabled; }
            set { searchForUniversalGroupsEnabled = value; }
        }
        [XmlAttribute("searchForSecurityGroupsEnabled")]
        public bool SearchForSecurityGroupsEnabled
        {
            get { return searchForSecurityGroupsEnabled; }
            set { searchForSecurityGroupsEnabled = value; }
        }
        [XmlAttribute("searchForDistributionGroupsEnabled")]
        public bool SearchForDistributionGroupsEnabled
        {
            get { return searchForDistributionGroupsEnabled; }
            set { searchForDistributionGroupsEnabled = value; }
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
    }
}
