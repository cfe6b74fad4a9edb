/*
 * Builds a search over deleted objects. It creates one searcher per managed domain, rooted at that
 * domain's Deleted Objects container, and combines them into one aggregated searcher. Without a
 * base container, every on-premise managed domain is searched. With a base container, only the
 * domain taken from its DN is searched, and results are narrowed by last known parent unless the
 * base is the domain root. This scope never places domain objects at the top.
 */
using Daldalio.Adaxes.Utils;
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using System;
    using System.Collections.Generic;

    using Adaxes.Directory.Criteria;
    using Adaxes.Directory.Criteria.PostFilters;
    using Directory.Search.Dto;

    using Ldap;
    using Models;
    using Utils.DI;

    using Utils;

    using Common;

    /// <summary>
    /// Represents searcher builder for <see cref="DeletedObjectsScopeDto"/>.
    /// </summary>
	[ServiceRegistration]
    public class DeletedObjectsScopeSearcherBuilder : CriteriaAwareScopeDirectorySearcherBuilder<DeletedObjectsScopeDto>
    {
        /// <inheritdoc/>
        public DeletedObjectsScopeSearcherBuilder(DeletedObjectsScopeDto scope, ICreateDirectorySearcherContext context)
            : base(scope, context)
        {
        }

        /// <inheritdoc/>
        protected override bool ReturnDomainDnsAtTop
        {
            get
            {
                // With false, the base builder also leaves any domainDns entries in the criteria
                // untouched for this scope.
                return false;
            }
        }

        /// <inheritdoc/>
        protected override IDirectorySearcher BuildSearcherCore(Adaxes.Directory.Criteria.Criteria criteriaUnsafe)
        {
            ExceptionHelper.ThrowIfNull(criteriaUnsafe, nameof(criteriaUnsafe));

            IReadOnlyList<ManagedDomainInfo> managedDomains = GetManagedDomains();
            var searchers = new List<IDirectorySearcher>(managedDomains.Count);

            foreach (ManagedDomainInfo managedDomain in managedDomains)
            {
                // create searcher from "Deleted Object" container
                var deletedObjectsContainerDH = new DN(managedDomain.DefaultNamingContext);
                // Adding the Deleted Objects RDN as the leaf of the domain's naming context DN
                // gives the container's DN.
                deletedObjectsContainerDH.AddLeaf("cn=Deleted Objects");

                var deletedObjectsContainerKey =
                    new DNDirectoryObjectKey(deletedObjectsContainerDH.ToString());

                // The container is fetched by its DN key only, with GetObjectFast.
                IDirectoryObject container = this.Context.DirectoryObjectProvider.GetObjectFast(deletedObjectsContainerKey);

                var criteria = ApplyAppSpecificCriteria(
                    criteriaUnsafe,
                    container.GetObjectDN());

                // get container child objects
                IDirectorySearcher deletedObjectSearcher = container.FindChildObject(true);
                // Marks the subtree searcher to look for tombstoned entries.
                deletedObjectSearcher.Tombstone = true;
                deletedObjectSearcher.Criteria = criteria;

                // process base container
                if (!string.IsNullOrEmpty(this.Scope.BaseContainer))
                {
                    // A base container whose leaf is a dc component stands for the whole domain,
                    // so no parent filter is added. Any other base keeps only objects whose last
                    // known parent matches it, combined with any post filter already on the
                    // criteria.
                    var baseCont = new DN(this.Scope.BaseContainer);

                    // special processing for the DC part. No search for deleted objects in the domain container itself.
                    if (!StringComparer.OrdinalIgnoreCase.Equals(baseCont.Leaf.Type, "dc"))
                    {
                        // if baseContainer specified use post filter
                        deletedObjectSearcher.Criteria.PostFilter = CriteriaPostFilter.Combine(
                            new LastKnownParentCriteriaPostFilter(this.Scope.BaseContainer),
                            deletedObjectSearcher.Criteria.PostFilter);
                    }
                }

                searchers.Add(deletedObjectSearcher);
            }

            // The per-domain searchers are merged into one aggregated searcher.
            return CreateAggregatedSearcher(searchers, false);
        }

        /// <inheritdoc/>
        protected override IReadOnlyList<ManagedDomainInfo> GetManageDomainsBelongToScope()
        {
            // deleted objects scope doesn't require this
            return Array.Empty<ManagedDomainInfo>();
        }

        private IReadOnlyList<ManagedDomainInfo> GetManagedDomains()
        {
            // No base container: all on-premise managed domains, including non-operating ones
            // (operatingOnly: false).
            if (string.IsNullOrEmpty(Scope.BaseContainer))
            {
                // get container for each managed domain except server local
                return Context.ManagedDomainsUtils.GetDomains(Adaxes.Directory.DirectoryTypes.OnPremise, operatingOnly: false);
            }

            // if base container was set - only one container required
            string domainName = Transform.ExtractDomainNameFromDN(new DN(Scope.BaseContainer));
            // A base container restricts the search to the single domain named in its DN.
            return new List<ManagedDomainInfo> { Context.ManagedDomainsUtils.GetDomain(domainName) };
        }
    }
}
