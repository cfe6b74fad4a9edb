/*
 * Base handler for group filters. It returns no domainDNS setter, and it offers
 * BuildGroupTypesFilter, which turns the filter's flags into an LDAP AND of the group object-type
 * filter and groupType bit tests.
 */
using System;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    public abstract class GroupsDirectorySearchScopeFilterHandler<T>: DirectorySearchScopeFilterHandler<T>
        where T : GroupTypesDirectorySearchScopeFilter
    {
        protected override IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(
            T filter, string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            return null;
        }

        protected static string BuildGroupTypesFilter(GroupTypesDirectorySearchScopeFilter filter,
            IBuildLdapFilterContext buildFilterContext)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }
            if (buildFilterContext == null)
            {
                throw new ArgumentNullException("buildFilterContext");
            }

            // If groups can't be read, the no-object filter is returned whatever the flags are.
            if (!buildFilterContext.IsObjectTypeReadable("group"))
            {
                return FilterBuilder.CreateNoObjectFilter();
            }

            StringBuilder filterBuilder = new StringBuilder();
            filterBuilder.Append("(&");
            filterBuilder.Append(FilterBuilder.CreateObjectTypeFilter("group"));

            // Scope flags are ORed into one mask and tested with a bitwise-OR match, so a group of
            // any chosen scope passes. For example, Global plus Universal matches groups of either
            // scope; with no scope flag there is no scope test.
            ADS_GROUP_TYPE_ENUM groupTypes = default(ADS_GROUP_TYPE_ENUM);
            if (filter.LocalGroupsOnly)
            {
                groupTypes |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_LOCAL_GROUP;
            }
            if (filter.GlobalGroupsOnly)
            {
                groupTypes |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_GLOBAL_GROUP;
            }
            if (filter.UniversalGroupsOnly)
            {
                groupTypes |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
            }
            if (groupTypes != 0)
            {
                filterBuilder.Append(FilterBuilder.CreateBitOrMatch(
                    "groupType", (int)groupTypes));
            }

            // A kind test is added only when exactly one of SecurityGroupsOnly and
            // DistributionGroupsOnly is set; both or neither leave kind unrestricted. Security
            // requires the security-enabled bit, and distribution negates that same test.
            if (filter.SecurityGroupsOnly && !filter.DistributionGroupsOnly)
            {
                filterBuilder.Append(FilterBuilder.CreateBitAndMatch(
                    "groupType",
                    (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED));
            }
            if (!filter.SecurityGroupsOnly && filter.DistributionGroupsOnly)
            {
                // (!(groupType:1.2.840.113556.1.4.803:=2147483648))
                filterBuilder.Append("(!");

                filterBuilder.Append(FilterBuilder.CreateBitAndMatch(
                    "groupType",
                    (int)ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED));

                filterBuilder.Append(")");
            }

            filterBuilder.Append(")");
            return filterBuilder.ToString();
        }
    }
}
