/*
 * Serves as the base for scope builders that carry user criteria. AddInnerSearchers parses the
 * scope's criteria DTO into a field. When the subclass asks for domains at the top, it also adds
 * one self-searcher per matching readable domain object ahead of the base searchers.
 * BuildSearcherCore needs that field, so AddInnerSearchers must run first. In the same mode it
 * strips domainDns from the criteria, so those objects are not returned again, and passes the
 * result to the subclass overload.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
    using System;
    using System.Collections.Generic;
    using Daldalio.Adaxes.Web.Core.Common;
    using Adaxes.Directory.Criteria;
    using Directory.Search.Dto;
    using DNDirectoryObjectKey = Daldalio.Adaxes.Models.DNDirectoryObjectKey;

    public abstract class CriteriaAwareScopeDirectorySearcherBuilder<T> : ScopeDirectorySearcherBuilder<T>
        where T : CriteriaAwareScopeDto
    {
        /// <summary>
        /// Parsed criteria; set by AddInnerSearchers and required by the parameterless
        /// BuildSearcherCore.
        /// </summary>
        private Criteria criteria;

        protected CriteriaAwareScopeDirectorySearcherBuilder(T scope, ICreateDirectorySearcherContext context)
            : base(scope, context)
        {
        }

        /// <summary>
        /// Gets whether domainDNS objects should be display at the top of result list.
        /// </summary>
        protected abstract bool ReturnDomainDnsAtTop { get; }

        protected override void AddInnerSearchers(IList<IDirectorySearcher> searchers)
        {
            if (searchers is null)
            {
                throw new ArgumentNullException(nameof(searchers));
            }
            //    create searcher criteria
            this.criteria = new Criteria();

            if (this.Scope.Criteria != null)
            {
                this.criteria.FromDto(this.Scope.Criteria);
            }

            // Domains go first only when the criteria could match them: no restriction, an
            // explicit domainDns type, or the any-type "*" entry.
            if (this.ReturnDomainDnsAtTop
                && (this.criteria.HasNoRestriction() || this.criteria["domainDns"] != null || this.criteria["*"] != null))
            {
                foreach (var managedDomain in GetManageDomainsBelongToScope())
                {
                    // An empty ObjectName keeps every domain; otherwise the domain name must
                    // contain it, ignoring case, so "sales" keeps a domain named
                    // "corp.sales.local".
                    if (string.IsNullOrEmpty(this.ObjectName)
                        || managedDomain.Name.Contains(this.ObjectName, StringComparison.OrdinalIgnoreCase))
                    {
                        var domainDns = GetDefaultNamingContext(managedDomain);
                        // A domain object whose name value is empty is treated as unreadable and
                        // gets no searcher.
                        if (IsDomainDnsReadable(domainDns))
                        {
                            var searcher = domainDns.FindSelf();
                            searcher.Criteria = this.criteria;

                            searchers.Add(searcher);
                        }
                    }
                }
            }

            base.AddInnerSearchers(searchers);
        }

        protected sealed override IDirectorySearcher BuildSearcherCore()
        {
            // Thrown when AddInnerSearchers has not run first, since the criteria field is only
            // set there.
            if (this.criteria is null)
            {
                throw new InvalidOperationException();
            }

            var safeCriteria = ReturnDomainDnsAtTop
                ? EnsureDomainDnsAreExcluded(this.criteria)
                : this.criteria;
            return BuildSearcherCore(safeCriteria);
        }

        /// <summary>
        /// Gets the managed domains that belong to the search criteria.
        /// </summary>
        protected abstract IReadOnlyList<ManagedDomainInfo> GetManageDomainsBelongToScope();

        /// <summary>
        /// Builds the directory searcher using the provided criteria.
        /// May be (and should be) overridden in subclasses.
        /// </summary>
        /// <param name="criteriaUnsafe">Unsafe criteria.</param>
        protected abstract IDirectorySearcher BuildSearcherCore(Criteria criteriaUnsafe);

        protected IDirectoryObject GetDefaultNamingContext(ManagedDomainInfo managedDomain)
        {
            if (managedDomain is null)
            {
                throw new ArgumentNullException(nameof(managedDomain));
            }

            var dnOnlyKey = new DNDirectoryObjectKey(managedDomain.DefaultNamingContext);
            var domainDns = this.Context.DirectoryObjectProvider.GetObjectFast(dnOnlyKey);

            return domainDns;
        }

        private static Criteria EnsureDomainDnsAreExcluded(Criteria criteria)
        {
            // For unrestricted or any-type criteria, an AND with adm-SearchAttrObjectType not
            // equal to domainDns keeps every other type while hiding domains.
            if (criteria.HasNoRestriction() || criteria["*"] is not null)
            {
                var notDomainDnsCriteria = new Criteria(
                    SimpleCriteriaItem.CreateNotEqual("adm-SearchAttrObjectType", "domainDns"),
                    objectType: "*");

                return criteria.MergeWith(notDomainDnsCriteria, LogicalOperator.And);
            }

            // Example: criteria for user and domainDns lose domainDns and search users only;
            // criteria for domainDns alone become void, so the main search returns nothing.
            var domainDnsCriteria = criteria["domainDns"];
            if (domainDnsCriteria is not null)
            {
                var newCriteria = criteria.Clone();
                newCriteria.RemoveType("domainDns");

                if (newCriteria.ObjectTypes.Length == 0)
                {
                    // return void criteria
                    return Criteria.CreateVoid();
                }

                return newCriteria;
            }

            // Criteria that name neither "*" nor domainDns cannot match domains and are returned
            // unchanged.
            return criteria;
        }

        private static bool IsDomainDnsReadable(IDirectoryObject domainDns)
        {
            return !string.IsNullOrEmpty(
                domainDns.GetPropertyValue<string>("name"));
        }
    }
}
