/*
 * Turns a raw LDAP include-only filter into setters. Domain roots get a pass-through setter using
 * this filter ANDed with the resolved filter. Ordinary searches get one setter that ANDs it with
 * the build context's default filter.
 */
using System;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
    [ServiceRegistration(typeof(IDirectorySearchScopeFilterHandler))]
    public class LdapDirectorySearchScopeFilterHandler: DirectorySearchScopeFilterHandler<LdapDirectorySearchScopeFilter>
    {
        protected override IDirectorySearchScopeFilterSetter CreateDomainDnsFilterSetter(LdapDirectorySearchScopeFilter filter, 
            string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            // A setter is returned for every filter, so domain roots are always searched and
            // tested against the raw filter.
            return new DummyDirectorySearcherFilterSetter(
                FilterBuilder.CombineWithAnd(filter.LdapFilter, resolvedLdapFilter));
        }

        protected override IDirectorySearchScopeFilterSetter[] CreateFilterSettersCore(LdapDirectorySearchScopeFilter filter, 
            string resolvedLdapFilter, ICreateDirectorySearcherContext context)
        {
            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            return new IDirectorySearchScopeFilterSetter[]
                {
                    new LdapFilterDirectorySearchScopeFilterSetter(filter, resolvedLdapFilter, context)
                };
        }

        private class LdapFilterDirectorySearchScopeFilterSetter: ConstantDirectorySearchScopeFilterSetter
        {
            public LdapFilterDirectorySearchScopeFilterSetter(LdapDirectorySearchScopeFilter filter, string additionalLdapFilter, ICreateDirectorySearcherContext createSearcherContext) : base(filter, additionalLdapFilter, createSearcherContext)
            {
            }
            protected override string BuildLdapFilterCore(IBuildLdapFilterContext buildFilterContext)
            {
                if (buildFilterContext == null)
                {
                    throw new ArgumentNullException("buildFilterContext");
                }
                
                // The resolved filter isn't combined here; the base setter receives it as
                // additionalLdapFilter.
                return FilterBuilder.CombineWithAnd(Filter.LdapFilter, buildFilterContext.CreateDefaultFilter());
            }
        }
    }
}
