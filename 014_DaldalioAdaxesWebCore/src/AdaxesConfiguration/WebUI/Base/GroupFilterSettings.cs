/*
 * Immutable filter settings for group searches: a switch for the group type filter, five flags for
 * which kinds of groups to search for, and a switch with an LDAP filter string. The constructor
 * stores each value as given, and the get-only properties return it unchanged.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base
{
    public class GroupFilterSettings
    {
        #region Private Fields

        /// <summary>
        /// The five search flags below are kept independently of this switch; the class does not
        /// clear them when it is false.
        /// </summary>
        private readonly bool groupTypeFilterEnabled;

        /// <summary>
        /// The three scope flags (local, global, universal) and the two kind flags (security,
        /// distribution) are separate fields. The class accepts any mix, including all false.
        /// </summary>
        private readonly bool searchForLocalGroupsEnabled;
        private readonly bool searchForGlobalGroupsEnabled;
        private readonly bool searchForUniversalGroupsEnabled;
        private readonly bool searchForSecurityGroupsEnabled;
        private readonly bool searchForDistributionGroupsEnabled;

        private readonly bool ldapFilterEnabled;
        /// <summary>
        /// May be null or empty, and it is stored unchanged whether or not ldapFilterEnabled is
        /// set.
        /// </summary>
        private readonly string ldapFilter;

        #endregion

        #region ctor

        /// <summary>
        /// Public constructor for filter settings
        /// </summary>
        /// <param name="groupTypeFilterEnabled"> Visibility of Group Type filter</param>
        /// <param name="searchForLocalGroupsEnabled">Search for local groups if true</param>
        /// <param name="searchForGlobalGroupsEnabled">Search for global groups if true</param>
        /// <param name="searchForUniversalGroupsEnabled">Search for universal groups if true</param>
        /// <param name="searchForSecurityGroupsEnabled">Search for security groups if true</param>
        /// <param name="searchForDistributionGroupsEnabled">Search for distribution groups if true</param>
        /// <param name="ldapFilterEnabled"> Visibility of LDAP filter</param>
        /// <param name="ldapFilter"> LDAP filter</param>
        public GroupFilterSettings(
            bool groupTypeFilterEnabled,
            bool searchForLocalGroupsEnabled,
            bool searchForGlobalGroupsEnabled,
            bool searchForUniversalGroupsEnabled,
            bool searchForSecurityGroupsEnabled,
            bool searchForDistributionGroupsEnabled,
            bool ldapFilterEnabled,
            string ldapFilter)
        {
            // No defaults and no checks are applied, so each field equals its parameter.
            this.groupTypeFilterEnabled = groupTypeFilterEnabled;

            this.searchForLocalGroupsEnabled = searchForLocalGroupsEnabled;
            this.searchForGlobalGroupsEnabled = searchForGlobalGroupsEnabled;
            this.searchForUniversalGroupsEnabled = searchForUniversalGroupsEnabled;
            this.searchForSecurityGroupsEnabled = searchForSecurityGroupsEnabled;
            this.searchForDistributionGroupsEnabled = searchForDistributionGroupsEnabled;

            this.ldapFilterEnabled = ldapFilterEnabled;
            this.ldapFilter = ldapFilter;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the constructor value; the search flags keep their own values even when this is
        /// false.
        /// </summary>
        public bool GroupTypeFilterEnabled
        {
            get { return this.groupTypeFilterEnabled; }
        }

        public bool SearchForLocalGroupsEnabled
        {
            get { return this.searchForLocalGroupsEnabled; }
        }

        public bool SearchForGlobalGroupsEnabled
        {
            get { return this.searchForGlobalGroupsEnabled; }
        }

        public bool SearchForUniversalGroupsEnabled
        {
            get { return this.searchForUniversalGroupsEnabled; }
        }

        public bool SearchForSecurityGroupsEnabled
        {
            get { return this.searchForSecurityGroupsEnabled; }
        }

        public bool SearchForDistributionGroupsEnabled
        {
            get { return this.searchForDistributionGroupsEnabled; }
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
