/*
 * Include-only filter for groups made of six flags. Three pick group scopes (local, global,
 * universal), two pick security or distribution groups, and one lets rule-based groups through.
 * The group filter builder ORs the scope flags together and applies a kind test only when exactly
 * one kind flag is set.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    public class GroupTypesDirectorySearchScopeFilter: DirectorySearchScopeFilter
    {
        public const string TypeName = "Groups";

        private bool localGroupsOnly;
        private bool globalGroupsOnly;
        private bool universalGroupsOnly;
        private bool securityGroupsOnly;
        private bool distributionGroupsOnly;
        private bool includeRuleBasedGroups;

        public bool LocalGroupsOnly
        {
            get { return localGroupsOnly; }
            set { localGroupsOnly = value; }
        }
        public bool GlobalGroupsOnly
        {
            get { return globalGroupsOnly; }
            set { globalGroupsOnly = value; }
        }
        public bool UniversalGroupsOnly
        {
            get { return universalGroupsOnly; }
            set { universalGroupsOnly = value; }
        }
        public bool SecurityGroupsOnly
        {
            get { return securityGroupsOnly; }
            set { securityGroupsOnly = value; }
        }
        public bool DistributionGroupsOnly
        {
            get { return distributionGroupsOnly; }
            set { distributionGroupsOnly = value; }
        }
        public bool IncludeRuleBasedGroups
        {
            get { return includeRuleBasedGroups; }
            set { includeRuleBasedGroups = value; }
        }

        /// <summary>
        /// True only when all six flags are false, IncludeRuleBasedGroups included. For example, a
        /// filter with only IncludeRuleBasedGroups set is not empty.
        /// </summary>
        public bool IsEmpty()
        {
            return !LocalGroupsOnly && !GlobalGroupsOnly && !UniversalGroupsOnly && 
                !SecurityGroupsOnly && !DistributionGroupsOnly && !IncludeRuleBasedGroups;
        }
    }
}
