/*
 * Handles a scope that has no filter, including a null filter. It supplies a setter with a null
 * LDAP filter, plus a setter that makes the searcher's filter the context's default filter with
 * the domainDns type excluded.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    using IBuildFilterContext = Daldalio.Adaxes.Ldap.Filter.PropertyCriteria.IBuildLdapFilterContext;
    using IDirectorySearcher = Daldalio.Adaxes.Ldap.IDirectorySearcher;
    using FilterBuilder = Daldalio.Adaxes.Ldap.FilterBuilder;
    using ServiceRegistrationAttribute = Core.Utils.DI.ServiceRegistrationAttribute;

    /// <summary>
    /// Represents a handler that builds LDAP filters for <see cref="NoFilterDirectorySearchScopeFilter"/> filters.
    /// </summary>
    [ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
    public class NoFilterDirectorySearchScopeFilterHandler : IDirectorySearchScopeFilterHandler
    {
        /// <inheritdoc/>
        public bool CanHandle(DirectorySearchScopeFilter filter)
            => filter is null || filter is NoFilterDirectorySearchScopeFilter;

        /// <inheritdoc/>
        public DirectorySearchScopeFilterSetters CreateFilterSetters(
            DirectorySearchScopeFilter filter, ICreateDirectorySearcherContext context)
        {
            // Throws on a null context, although a null filter is accepted because CanHandle
            // allows it.
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            // The first argument wraps a null LDAP filter, and the array holds the single setter
            // that writes the searcher's filter.
            return new DirectorySearchScopeFilterSetters(
                new DummyDirectorySearcherFilterSetter(null),
                new IDirectorySearchScopeFilterSetter[] { new DirectorySearchScopeDefaultFilterSetter() }
            );
        }

        private sealed class DirectorySearchScopeDefaultFilterSetter
            : IDirectorySearchScopeFilterSetter
        {
            void IDirectorySearchScopeFilterSetter.SetFilters(IDirectorySearcher searcher,
                string baseObjectDN, IBuildFilterContext buildFilterContext)
            {
                if (searcher == null)
                    throw new ArgumentNullException(nameof(searcher));

                if (buildFilterContext == null)
                    throw new ArgumentNullException(nameof(buildFilterContext));

                // Replaces whatever SearchFilter the searcher had with an AND of the default
                // filter and the negated domainDns type filter, so entries of that type are
                // excluded from results.
                searcher.SearchFilter = FilterBuilder.CombineWithAnd(
                    buildFilterContext.CreateDefaultFilter(),
                    FilterBuilder.CreateNegation(
                        buildFilterContext.CreateObjectTypeFilter(
                            "domainDns"
                        )
                    )
                );
            }
        }
    }
}
