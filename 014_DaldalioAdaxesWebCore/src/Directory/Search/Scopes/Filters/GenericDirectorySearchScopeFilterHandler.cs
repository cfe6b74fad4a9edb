/*
 * Builds LDAP filter text for a generic search-scope filter that selects groups, users, computers
 * and listed object types. CreateFilterSettersCore wraps the filter in one setter. That setter's
 * BuildLdapFilterCore ORs together one clause for each type that is included and readable.
 * CreateDomainDnsFilterSetter decides separately whether the domain object itself matches, so the
 * domainDns type is left out of the OR clause. Group clauses narrow by the security bit and scope
 * bits of groupType, and account clauses by the disabled bit of userAccountControl.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Ldap.Filter.PropertyCriteria;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

/// <summary>
/// Represents a handler that builds LDAP filters for <see cref="GenericDirectorySearchScopeFilter"/> filters.
/// </summary>
[ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
public class GenericDirectorySearchScopeFilterHandler
    : DirectorySearchScopeFilterHandler<GenericDirectorySearchScopeFilter>
{
    /// <summary>
    /// Compared case-insensitively, both to decide whether the domain object matches and to keep
    /// this type out of the object-type clause.
    /// </summary>
    private const string DomainDnsObjectType = "domainDns";

    /// <inheritdoc/>
    protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(
        GenericDirectorySearchScopeFilter filter, string? resolvedLdapFilter,
        ICreateDirectorySearcherContext context)
    {
        // Exactly one setter is produced, and every per-type clause ends up in its single OR
        // filter.
        return [
            new GenericDirectorySearchScopeFilterSetter(filter, resolvedLdapFilter,
                context)
        ];
    }

    /// <inheritdoc/>
    protected override IDirectorySearchScopeFilterSetter? CreateDomainDnsFilterSetter(
        GenericDirectorySearchScopeFilter filter, string? resolvedLdapFilter,
        ICreateDirectorySearcherContext context)
    {
        // When the domain object matches, the resolved LDAP filter is passed through unchanged;
        // otherwise null is returned.
        if (DoesDomainObjectMatchFilterCore(filter, context))
            return new DummyDirectorySearcherFilterSetter(resolvedLdapFilter);

        return null;
    }

    private static bool DoesDomainObjectMatchFilterCore(
        GenericDirectorySearchScopeFilter filter,
        ICreateDirectorySearcherContext context)
    {
        if (filter == null)
            throw new ArgumentNullException(nameof(filter));

        if (context == null)
            throw new ArgumentNullException(nameof(context));

        // An explicit type list decides alone: it matches only if it names domainDns, so a
        // non-null but empty list gives false. With no list, the domain object matches only when
        // filter.IsEmpty() is true.
        if (filter.ObjectTypes != null)
        {
            foreach (string filterType in filter.ObjectTypes)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(filterType,
                    DomainDnsObjectType))
                {
                    return true;
                }
            }

            return false;
        }

        return filter.IsEmpty();
    }

    private class GenericDirectorySearchScopeFilterSetter
        : ConstantDirectorySearchScopeFilterSetter
    {
        private const string GroupTypeProperty = "groupType";
        private const string UserAccountControlProperty = "userAccountControl";
        /// <summary>
        /// int.MinValue has only the top bit set, so a bit-AND test with it checks that single bit
        /// of groupType.
        /// </summary>
        private const int SecurityGroupFlag = int.MinValue;
        private const int GlobalGroupFlag = 2;
        private const int DomainLocalGroupFlag = 4;
        private const int UniversalGroupFlag = 8;
        private const int AccountDisabledFlag = 2;

        public GenericDirectorySearchScopeFilterSetter(GenericDirectorySearchScopeFilter filter,
            string? additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext)
            : base(filter, additionalLdapFilter, createSearcherContext)
        { }

        protected override string? BuildLdapFilterCore(
            IBuildLdapFilterContext buildFilterContext)
        {
            // An empty filter adds no restriction and yields null.
            if (Filter.IsEmpty())
                return null;

            bool hasConditions = false;
            var builder = new StringBuilder();
            // Each clause appended below is one alternative inside this OR, and a type is added
            // only if it is both included and readable in the context.
            builder.Append("(|");

            if (Filter.IncludeGroups() && buildFilterContext.IsObjectTypeReadable("group"))
            {
                AppendGroupFilter(builder, buildFilterContext.CreateObjectTypeFilter("group"));
                hasConditions = true;
            }

            if (Filter.IncludeUsers() && buildFilterContext.IsObjectTypeReadable("user"))
            {
                AppendAccountFilter(builder, buildFilterContext.CreateObjectTypeFilter("user"),
                    Filter.EnabledUsers, Filter.DisabledUsers);
                hasConditions = true;
            }

            if (Filter.IncludeComputers()
                && buildFilterContext.IsObjectTypeReadable("computer"))
            {
                AppendAccountFilter(builder,
                    buildFilterContext.CreateObjectTypeFilter("computer"),
                    Filter.EnabledComputers, Filter.DisabledComputers);
                hasConditions = true;
            }

            // domainDns is skipped here because the domain object is matched through
            // CreateDomainDnsFilterSetter. Unreadable types are dropped, and the set removes
            // case-insensitive duplicates.
            if (Filter.ObjectTypes != null)
            {
                var objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (string objectType in Filter.ObjectTypes)
                {
                    if (!StringComparer.OrdinalIgnoreCase.Equals(objectType,
                        DomainDnsObjectType)
                        && buildFilterContext.IsObjectTypeReadable(objectType))
                    {
                        objectTypes.Add(objectType);
                    }
                }

                if (objectTypes.Count > 0)
                {
                    builder.Append(buildFilterContext.CreateObjectTypesFilter(objectTypes));
                    hasConditions = true;
                }
            }

            builder.Append(")");

            // If no clause was added, builder holds only "(|)". The negation of (objectClass=*) is
            // returned instead, so the search matches no entries.
            if (hasConditions)
                return builder.ToString();

            return FilterBuilder.CreateNegation("(objectClass=*)");
        }

        private void AppendGroupFilter(StringBuilder builder, string objectTypeFilter)
        {
            string? groupTypeFilter = null;
            // A test on the security bit is added only when exactly one of the two kinds is
            // selected; both or neither leave the kind unrestricted. For example, security only
            // gives a bit-AND match on groupType, and distribution only gives its negation.
            if (Filter.SecurityGroups && !Filter.DistributionGroups)
            {
                groupTypeFilter = FilterBuilder.CreateBitAndMatch(GroupTypeProperty,
                    SecurityGroupFlag);
            }

            if (!Filter.SecurityGroups && Filter.DistributionGroups)
            {
                groupTypeFilter = FilterBuilder.CreateNegation(
                    FilterBuilder.CreateBitAndMatch(GroupTypeProperty, SecurityGroupFlag));
            }

            // Scope flags are combined into one mask for a bit-OR test, so any chosen scope
            // matches. For example, local plus universal gives 4 | 8 = 12.
            int scopeFlags = 0;
            if (Filter.LocalGroups)
                scopeFlags |= DomainLocalGroupFlag;

            if (Filter.GlobalGroups)
                scopeFlags |= GlobalGroupFlag;

            if (Filter.UniversalGroups)
                scopeFlags |= UniversalGroupFlag;

            string? groupScopeFilter = null;
            if (scopeFlags != 0)
                groupScopeFilter = FilterBuilder.CreateBitOrMatch(GroupTypeProperty, scopeFlags);

            // The object-type filter is wrapped in an AND with whichever tests exist. With no
            // tests it is appended bare and matches every group.
            if (!string.IsNullOrEmpty(groupTypeFilter) || !string.IsNullOrEmpty(groupScopeFilter))
            {
                builder.Append("(&");
                builder.Append(objectTypeFilter);
                if (!string.IsNullOrEmpty(groupTypeFilter))
                    builder.Append(groupTypeFilter);

                if (!string.IsNullOrEmpty(groupScopeFilter))
                    builder.Append(groupScopeFilter);

                builder.Append(")");
            }
            else
            {
                builder.Append(objectTypeFilter);
            }
        }

        private static void AppendAccountFilter(StringBuilder builder, string objectTypeFilter,
            bool includeEnabled, bool includeDisabled)
        {
            string? accountStateFilter = null;
            // As with groups, only a one-sided choice adds a state test. Disabled-only requires
            // the disabled bit (2) of userAccountControl, enabled-only negates that test, and both
            // or neither append the object-type filter alone.
            if (!includeEnabled && includeDisabled)
            {
                accountStateFilter = FilterBuilder.CreateBitAndMatch(
                    UserAccountControlProperty, AccountDisabledFlag);
            }

            if (includeEnabled && !includeDisabled)
            {
                accountStateFilter = FilterBuilder.CreateNegation(
                    FilterBuilder.CreateBitAndMatch(UserAccountControlProperty,
                        AccountDisabledFlag));
            }

            if (!string.IsNullOrEmpty(accountStateFilter))
                builder.Append(FilterBuilder.CombineWithAnd(objectTypeFilter, accountStateFilter));
            else
                builder.Append(objectTypeFilter);
        }
    }
}
