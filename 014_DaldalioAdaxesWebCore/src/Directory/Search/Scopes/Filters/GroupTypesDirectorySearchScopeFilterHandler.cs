/*
 * Creates one filter setter for a group-types filter, whose LDAP filter comes from the shared
 * BuildGroupTypesFilter. Unless rule-based groups are allowed, the setter also supplies a
 * DirectorySearchResultAssignedGroupsFilter for search results. No domainDNS setter is made,
 * because the base handler returns null for it.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    [ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
    public class GroupTypesDirectorySearchScopeFilterHandler : 
        GroupsDirectorySearchScopeFilterHandler<GroupTypesDirectorySearchScopeFilter>
    {
        protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
            GroupTypesDirectorySearchScopeFilter filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            return new IDirectorySearchScopeFilterSetter[]
                {
                    new GroupTypesDirectorySearchScopeFilterSetter(filter, resolvedLdapFilter, context)
                };
        }

        private class GroupTypesDirectorySearchScopeFilterSetter : ConstantDirectorySearchScopeFilterSetter
        {
            public GroupTypesDirectorySearchScopeFilterSetter(GroupTypesDirectorySearchScopeFilter filter, string additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext) : base(filter, additionalLdapFilter, createSearcherContext)
            {
            }
            protected override string BuildLdapFilterCore(IBuildLdapFilterContext buildFilterContext)
            {
                return BuildGroupTypesFilter(Filter, buildFilterContext);
            }
            /// <summary>
            /// Null means no result filter. With IncludeRuleBasedGroups false, results also pass
            /// through DirectorySearchResultAssignedGroupsFilter, so the LDAP filter alone doesn't
            /// decide what is returned.
            /// </summary>
            protected override DirectorySearchResultFilter GetSearchResultFilter()
            {
                if (Filter.IncludeRuleBasedGroups)
                {
                    return null; // pass everything through
                }
                else
                {
                    return new DirectorySearchResultAssignedGroupsFilter();
                }
            }
        }
    }
}
