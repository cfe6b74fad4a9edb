/*
 * Base builder for scopes with an IncludeOnly filter. AddInnerSearchers asks the context for that
 * filter's handler and stores the setters it creates. When the handler supplies a domainDNS
 * setter, it also adds one self-searcher per matching domain root. BuildSearcherCore then calls
 * the subclass's per-setter overload for every stored setter and aggregates the searchers.
 * AddInnerSearchers has to run before BuildSearcherCore, since without stored setters the result
 * is an empty aggregate.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    public abstract class FilterAwareScopeDirectorySearcherBuilder<T>: ScopeDirectorySearcherBuilder<T>
        where T: FilterAwareDirectorySearchScope
    {
        /// <summary>
        /// Assigned only in AddInnerSearchers and null until then.
        /// </summary>
        private DirectorySearchScopeFilterSetters filterSetters;

        protected FilterAwareScopeDirectorySearcherBuilder(T scope, ICreateDirectorySearcherContext context) :
            base(scope, context)
        {
        }

        /// <summary>
        /// Sealed so subclasses customize only through the per-setter overload. It yields one
        /// searcher per setter; for example, a Containers filter in IncludeAtEnd mode has two
        /// setters and so gives two searchers.
        /// </summary>
        protected override sealed IDirectorySearcher BuildSearcherCore()
        {
            List<IDirectorySearcher> directorySearchers = new List<IDirectorySearcher>();
            if (filterSetters == null)
            {
                return CreateAggregatedSearcher(directorySearchers, false);
            }

            foreach (IDirectorySearchScopeFilterSetter filterSetter in filterSetters.FilterSetters)
            {
                IDirectorySearcher searcher = BuildSearcherCore(filterSetter);
                directorySearchers.Add(searcher);
            }

            return CreateAggregatedSearcher(directorySearchers, false);
        }

        protected override void AddInnerSearchers(IList<IDirectorySearcher> searchers)
        {
            if (searchers == null)
            {
                throw new ArgumentNullException("searchers");
            }
            
            IDirectorySearchScopeFilterHandler filterHandler =
                Context.GetScopeFilterHandler(Scope.IncludeOnly);
            filterSetters = filterHandler.CreateFilterSetters(Scope.IncludeOnly, Context);

            // Handlers return null here when domain roots can't match their filter, such as
            // OU-only container filters or group filters, so no domain searchers are added.
            if (filterSetters.FilterSetterForDomainDns != null)
            {
                IList<ManagedDomain> allowedDomains = GetManageDomainsBelongToScope();
                foreach (ManagedDomain managedDomain in allowedDomains)
                {
                    // When ObjectName is set, only domains whose name contains it
                    // case-insensitively are kept. For example, "corp" keeps a domain named
                    // "EMEA.Corp.local"; null or empty keeps every domain.
                    if (string.IsNullOrEmpty(ObjectName) ||
                        managedDomain.Name.IndexOf(ObjectName, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        IDirectoryObject domainDns = GetDefaultNamingContext(managedDomain);
                        // The searcher covers only the naming-context object itself, not its
                        // children.
                        IDirectorySearcher directorySearcher = domainDns.FindSelf();

                        string baseObjectDN = domainDns.GetObjectDN();
                        IBuildLdapFilterContext context = CreateBuildLdapFilterContext(baseObjectDN);
                        filterSetters.FilterSetterForDomainDns.SetFilters(directorySearcher, baseObjectDN, context);

                        searchers.Add(directorySearcher);
                    }
                }
            }
            
            base.AddInnerSearchers(searchers);
        }
        
        /// <summary>
        /// Domains whose naming-context roots are candidates for the domainDNS searchers.
        /// </summary>
        protected abstract IList<ManagedDomain> GetManageDomainsBelongToScope();
        protected abstract IDirectorySearcher BuildSearcherCore(IDirectorySearchScopeFilterSetter filterSetter);

        /// <summary>
        /// Resolves the domain's naming-context DN to a directory object through the context's
        /// object provider.
        /// </summary>
        protected IDirectoryObject GetDefaultNamingContext(ManagedDomain managedDomain)
        {
            if (managedDomain == null)
            {
                throw new ArgumentNullException("managedDomain");
            }
            
            var objectKey = new DNDirectoryObjectKey(managedDomain.DefaultNamingContext);
            return Context.DirectoryObjectProvider.GetObjectFast(objectKey);
        }
        protected IBuildLdapFilterContext CreateBuildLdapFilterContext(string baseObjectDN)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, "baseObjectDN");

            CreateBuildLdapFilterContextOptions options = GetOptionsForCreatingBuildLdapFilterContext(baseObjectDN);
            return Context.CreateBuildFilterContext(options);
        }

        /// <summary>
        /// Virtual so subclasses can add options. The default sets
        /// CreateForAdaxesConfigurationObjects only when the base DN is a descendant of the
        /// well-known configuration root, and returns None otherwise.
        /// </summary>
        protected virtual CreateBuildLdapFilterContextOptions GetOptionsForCreatingBuildLdapFilterContext(string baseObjectDN)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(baseObjectDN, "baseObjectDN");
            
            CreateBuildLdapFilterContextOptions options = CreateBuildLdapFilterContextOptions.None;

            DN configurationRoot = new DN(
                Context.DirectoryObjectProvider.GetWellKnownObjectDN(WellKnownDirectoryObject.ConfigurationRoot));
            DN baseObjectDn2 = new DN(baseObjectDN);
            if (baseObjectDn2.IsDescendantOf(configurationRoot))
            {
                options |= CreateBuildLdapFilterContextOptions.CreateForAdaxesConfigurationObjects;
            }

            return options;
        }
    }
}
