/*
 * Builds searchers for the Everywhere scope by applying each filter setter under every managed
 * domain's default naming context and merging the results. AddInnerSearchers must run first: it
 * fills managedDomains, which the base class's domainDNS handling and BuildSearcherCore both read.
 * Until then the list is empty, and BuildSearcherCore would aggregate no searchers.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    [ServiceRegistration]
    public class EverywhereScopeDirectorySearcherBuilder: FilterAwareScopeDirectorySearcherBuilder<EverywhereDirectorySearchScope>
    {
        /// <summary>
        /// Domains in the scope, with the default domain moved to the front; only
        /// InitManagedDomains adds to it.
        /// </summary>
        private List<ManagedDomain> managedDomains = new List<ManagedDomain>();

        public EverywhereScopeDirectorySearcherBuilder(EverywhereDirectorySearchScope scope,
            ICreateDirectorySearcherContext context):
            base(scope, context)
        {
        }
        
        protected override void AddInnerSearchers(IList<IDirectorySearcher> searchers)
        {
            if (searchers == null)
            {
                throw new ArgumentNullException("searchers");
            }

            // Must come before the base call, because the base class reads this list through
            // GetManageDomainsBelongToScope to add its domainDNS searchers.
            InitManagedDomains();

            base.AddInnerSearchers(searchers);
        }

        /// <summary>
        /// Hands out the live list itself, not a copy, so callers see the order InitManagedDomains
        /// produced.
        /// </summary>
        protected override IList<ManagedDomain> GetManageDomainsBelongToScope()
        {
            return managedDomains;
        }
        
        protected override IDirectorySearcher BuildSearcherCore(IDirectorySearchScopeFilterSetter filterSetter)
        {
            if (filterSetter == null)
            {
                throw new ArgumentNullException("filterSetter");
            }

            // Resolves every domain's naming-context object first, keeping list order so the
            // default domain's searcher comes first in the aggregate.
            List<IDirectoryObject> domainDnsObjects = new List<IDirectoryObject>(managedDomains.Count);
            foreach (ManagedDomain domain in managedDomains)
            {
                IDirectoryObject domainDnsObject = GetDefaultNamingContext(domain);
                domainDnsObjects.Add(domainDnsObject);
            }

            List<IDirectorySearcher> domainSearchers =
                new List<IDirectorySearcher>(domainDnsObjects.Count);
            foreach (IDirectoryObject domainDnsObject in domainDnsObjects)
            {
                string rootObjectDN = domainDnsObject.GetObjectDN();
                // Each domain gets its own searcher rooted at its naming context. The filter
                // context is built from that root DN, so per-root options such as the
                // configuration-root check are worked out domain by domain.
                IDirectorySearcher domainSearcher = domainDnsObject.FindChildObject(true);
                IBuildLdapFilterContext context = CreateBuildLdapFilterContext(rootObjectDN);
                filterSetter.SetFilters(domainSearcher, rootObjectDN, context);
                domainSearchers.Add(domainSearcher);
            }

            // One searcher per domain is merged into the result; with zero domains the aggregate
            // holds no searchers.
            return CreateAggregatedSearcher(domainSearchers, false);
        }
        protected override bool ShouldApplyAppSpecificADFilter()
        {
            return true;
        }

        /// <summary>
        /// A null AllowedDomains keeps every domain from GetAllDomains(true), while an empty array
        /// builds an empty set that no domain passes. Names compare case-insensitively. Example:
        /// domains a.local, b.local, c.local with DefaultDomain "B.LOCAL" give b.local, a.local,
        /// c.local. A default that isn't allowed moves nothing.
        /// </summary>
        private void InitManagedDomains()
        {
            HashSet<string> allowedDomains = null;
            if (Scope.AllowedDomains != null)
            {
                allowedDomains =
                    new HashSet<string>(Scope.AllowedDomains, StringComparer.OrdinalIgnoreCase);
            }

            IList<ManagedDomain> managedDomains2 = Context.ManagedDomainsUtils.GetAllDomains(true);
            for (int i = 0; i < managedDomains2.Count; i++)
            {
                ManagedDomain domain = managedDomains2[i];
                if (allowedDomains == null || allowedDomains.Contains(domain.Name))
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(Scope.DefaultDomain, domain.Name))
                    {
                        managedDomains.Insert(0, domain);
                    }
                    else
                    {
                        managedDomains.Add(domain);
                    }
                }
            }
        }
    }
}
