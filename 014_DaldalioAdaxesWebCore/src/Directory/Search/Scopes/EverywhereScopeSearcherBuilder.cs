/*
 * Searches below every top-level object allowed for the scope, with one subtree searcher each,
 * merged into an aggregated searcher. AddInnerSearchers loads the top-level objects before calling
 * the base, because GetManageDomainsBelongToScope and BuildSearcherCore both iterate them. Domain
 * objects are always placed at the top. The base builder therefore adds them as separate searchers
 * and removes domainDns from the criteria of the subtree searches.
 */
using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using System;
    using System.Collections.Generic;

    using Common;

    using Adaxes.Directory.Criteria;
    using Directory.Search;
    using Directory.Search.Dto;
    using Directory.TopLevelObjects;

    using Models;

    using Utils.DI;

    using Utils;

    /// <summary>
    /// Represents searcher builder for <see cref="EverywhereScopeDto"/>.
    /// </summary>
    [ServiceRegistration]
    public class EverywhereScopeSearcherBuilder : CriteriaAwareScopeDirectorySearcherBuilder<EverywhereScopeDto>
    {
        private readonly ITopLevelDirectoryObjectProvider topLevelObjectsProvider;

        /// <summary>
        /// Set in AddInnerSearchers from DefaultDomain and AllowedDomains; null before that call.
        /// </summary>
        private IList<TopLevelDirectoryObject> topLevelObjects;

        /// <inheritdoc/>
        public EverywhereScopeSearcherBuilder(EverywhereScopeDto scope, ICreateDirectorySearcherContext context, ITopLevelDirectoryObjectProvider topLevelObjectsProvider)
            : base(scope, context)
        {
            this.topLevelObjectsProvider = topLevelObjectsProvider;
        }

        /// <inheritdoc/>
        protected override bool ReturnDomainDnsAtTop
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc/>
        protected override void AddInnerSearchers(IList<IDirectorySearcher> searchers)
        {
            if (searchers is null)
            {
                throw new ArgumentNullException(nameof(searchers));
            }
            //    get allowed Domains
            this.topLevelObjects = topLevelObjectsProvider.GetForSearch(
                Scope.DefaultDomain,
                Scope.AllowedDomains);

            // This call must follow the assignment above, because the base call reaches
            // GetManageDomainsBelongToScope, which reads topLevelObjects.
            base.AddInnerSearchers(searchers);
        }

        /// <inheritdoc/>
        protected override IReadOnlyList<ManagedDomainInfo> GetManageDomainsBelongToScope()
        {
            var domains = new List<ManagedDomainInfo>();
            // scan all top-level object
            foreach (TopLevelDirectoryObject item in this.topLevelObjects)
            {
                // if managed domain - add it to domain list
                var objectClass = item.Object.Class;
                // Only top-level objects of class domainDns produce a domain; all others are
                // skipped.
                if (StringComparer.OrdinalIgnoreCase.Equals(objectClass, "domainDns"))
                {
                    // retrieving domainName
                    ManagedDomainInfo domain = Context.ManagedDomainsUtils.GetObjectDomain(
                        item.Object.GetObjectDN());
                    // for server-local settings it returns null - skip
                    if (domain != null)
                    {
                        // Only non-null lookups are kept, so the list can be shorter than the
                        // number of domain objects.
                        domains.Add(domain);
                    }
                }
            }

            return domains;
        }

        /// <inheritdoc/>
        protected override IDirectorySearcher BuildSearcherCore(Adaxes.Directory.Criteria.Criteria criteriaUnsafe)
        {
            ExceptionHelper.ThrowIfNull(criteriaUnsafe, nameof(criteriaUnsafe));

            // for each top-level object create searcher and add it to aggregate searcher
            var searchers = new List<IDirectorySearcher>(this.topLevelObjects.Count);

            // Each searcher gets criteria built for its own object's DN and searches that object's
            // whole subtree.
            foreach (TopLevelDirectoryObject item in this.topLevelObjects)
            {
                // apply type-related and "domain dn"-related criteria
                var criteria = ApplyAppSpecificCriteria(criteriaUnsafe, item.Object.GetObjectDN());

                //  create searcher from object
                IDirectorySearcher topObjectsSearch = item.Object.FindChildObject(true);
                topObjectsSearch.Criteria = criteria;

                searchers.Add(topObjectsSearch);
            }

            // The per-object searchers are merged into one aggregated searcher; with no top-level
            // objects the list is empty.
            return CreateAggregatedSearcher(searchers, false);
        }
    }
}
