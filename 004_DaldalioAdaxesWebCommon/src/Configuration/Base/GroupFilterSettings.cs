/*
 * Holds a group-type filter switch, five independent group search flags, and an LDAP filter string
 * with its own switch, all fixed at construction and marked for runtime serialization. The class
 * only stores and returns these values. It does not combine the flags or check the filter text.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Configuration.Base
{
    [Serializable]
    public class GroupFilterSettings
    {
        /// <summary>
        /// The five search flags keep their values whatever groupTypeFilterEnabled holds; nothing
        /// here makes them depend on it.
        /// </summary>
        private readonly bool groupTypeFilterEnabled;
        private readonly bool searchForLocalGroupsEnabled;
        private readonly bool searchForGlobalGroupsEnabled;
        private readonly bool searchForUniversalGroupsEnabled;
        private readonly bool searchForSecurityGroupsEnabled;
        private readonly bool searchForDistributionGroupsEnabled;
        private readonly bool ldapFilterEnabled;
        /// <summary>
        /// May be null or empty, and is kept even when ldapFilterEnabled is false.
        /// </summary>
        private readonly string ldapFilter;

        /// <summary>
        /// The eight parameters are stored without validation. Seven of them are consecutive
        /// booleans, so swapping two compiles silently and callers must keep this exact order. For
        /// example, all five search flags false with groupTypeFilterEnabled true is stored as is.
        /// </summary>
        public GroupFilterSettings(bool groupTypeFilterEnabled, 
            bool searchForLocalGroupsEnabled, bool searchForGlobalGroupsEnabled, bool searchForUniversalGroupsEnabled,
            bool searchForSecurityGroupsEnabled, bool searchForDistributionGroupsEnabled, bool ldapFilterEnabled, string ldapFilter)
        {
            this.groupTypeFilterEnabled = groupTypeFilterEnabled;
            this.searchForLocalGroupsEnabled = searchForLocalGroupsEnabled;
            this.searchForGlobalGroupsEnabled = searchForGlobalGroupsEnabled;
            this.searchForUniversalGroupsEnabled = searchForUniversalGroupsEnabled;
            this.searchForSecurityGroupsEnabled = searchForSecurityGroupsEnabled;
            this.searchForDistributionGroupsEnabled = searchForDistributionGroupsEnabled;
            this.ldapFilterEnabled = ldapFilterEnabled;
            this.ldapFilter = ldapFilter;
        }

        public bool GroupTypeFilterEnabled
        {
            get
            {
                return groupTypeFilterEnabled;
            }
        }

        public bool SearchForLocalGroupsEnabled
        {
            get
            {
                return this.searchForLocalGroupsEnabled;
            }
        }

        public bool SearchForGlobalGroupsEnabled
        {
            get
            {
                return this.searchForGlobalGroupsEnabled;
            }
        }

        public bool SearchForUniversalGroupsEnabled
        {
            get
            {
                return this.searchForUniversalGroupsEnabled;
            }
        }

        public bool SearchForSecurityGroupsEnabled
        {
            get
            {
                return this.searchForSecurityGroupsEnabled;
            }
        }

        public bool SearchForDistributionGroupsEnabled
        {
            get
            {
                return this.searchForDistributionGroupsEnabled;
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
