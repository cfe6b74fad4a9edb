/*
 * Builds an aggregated searcher over the Deleted Objects container of each managed domain in
 * scope. AddInnerSearchers must run first, because it fills the domain list that BuildSearcherCore
 * walks. That list holds all domains when no base container is set, or only the container's domain
 * otherwise. Each inner searcher covers the container's subtree in tombstone mode and keeps only
 * isDeleted entries other than the container itself. It also ANDs in the filters the setter
 * applied.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes
{
	[ServiceRegistration]
	public class DeletedObjectsScopeDirectorySearcherBuilder : FilterAwareScopeDirectorySearcherBuilder<DeletedObjectsDirectorySearchScope>
	{
		/// <summary>
		/// Filled by AddManagedDomains and appended to on every call; nothing here clears it.
		/// </summary>
		private List<ManagedDomain> managedDomains = new List<ManagedDomain>();

		public DeletedObjectsScopeDirectorySearcherBuilder(DeletedObjectsDirectorySearchScope scope, ICreateDirectorySearcherContext context) :
				base(scope, context)
		{
		}

		protected override void AddInnerSearchers(IList<IDirectorySearcher> searchers)
		{
			if (searchers == null)
				throw new ArgumentNullException("searchers");

			AddManagedDomains();
			base.AddInnerSearchers(searchers);
		}

		protected override IDirectorySearcher BuildSearcherCore(IDirectorySearchScopeFilterSetter filterSetter)
		{
			if (filterSetter == null)
				throw new ArgumentNullException("filterSetter");

			var innerSearchers = new List<IDirectorySearcher>(managedDomains.Count);
			foreach (ManagedDomain domain in managedDomains)
			{
				// Derives the container key from the domain's default naming context with a
				// cn=Deleted Objects leaf added.
				var baseObjectDN = new DN(domain.DefaultNamingContext);
				baseObjectDN.AddLeaf("cn=Deleted Objects");
				var baseObjectKey = new DNDirectoryObjectKey(baseObjectDN.ToString());

				var baseObject = Context.DirectoryObjectProvider.GetObjectFast(baseObjectKey);

				IDirectorySearcher searcher = baseObject.FindChildObject(true);
				IBuildLdapFilterContext buildLdapFilterContext = CreateBuildLdapFilterContext(baseObjectDN.ToString());
				filterSetter.SetFilters(searcher, baseObjectDN.ToString(), buildLdapFilterContext);

				// Assembles an AND of isDeleted=TRUE, a negated match on the container's own DN,
				// and the setter's filter, which is added only when non-empty.
				var filter = new StringBuilder();
				filter.Append("(&");
				filter.Append(FilterBuilder.Create("isDeleted", "TRUE"));
				filter.Append(FilterBuilder.CreateNegation(FilterBuilder.Create("distinguishedName", baseObject.GetObjectDN())));
				if (!string.IsNullOrEmpty(searcher.SearchFilter))
					filter.Append(searcher.SearchFilter);

				filter.Append(")");

				searcher.SearchFilter = filter.ToString();
				searcher.Tombstone = true;

				if (!string.IsNullOrEmpty(Scope.BaseContainer))
				{
					var baseContainerDn = new DN(Scope.BaseContainer);
					// A base container whose leaf RDN type is dc adds no result filter; any other
					// container limits results through a DirectorySearchResultDeletedObjectsFilter
					// built from its DN text.
					if (!StringComparer.OrdinalIgnoreCase.Equals(baseContainerDn.Leaf.Type, "dc"))
						searcher.SearchResultFilter = new DirectorySearchResultDeletedObjectsFilter(Scope.BaseContainer);
				}

				innerSearchers.Add(searcher);
			}

			return CreateAggregatedSearcher(innerSearchers, false/*intentionally*/);
		}


		protected override IList<ManagedDomain> GetManageDomainsBelongToScope()
		{
			return Array.Empty<ManagedDomain>();
		}

		protected override bool ShouldApplyAppSpecificADFilter()
		{
			return true;
		}

		protected override CreateBuildLdapFilterContextOptions GetOptionsForCreatingBuildLdapFilterContext(string baseObjectDN)
		{
			// Adds the CreateForDeletedObjects flag to the base options for every filter context
			// this builder creates.
			return base.GetOptionsForCreatingBuildLdapFilterContext(baseObjectDN) | CreateBuildLdapFilterContextOptions.CreateForDeletedObjects;
		}

		private void AddManagedDomains()
		{
			IList<ManagedDomain> domainsList;
			if (string.IsNullOrEmpty(Scope.BaseContainer))
			{
				domainsList = Context.ManagedDomainsUtils.GetAllDomains(true);
				managedDomains.AddRange(domainsList);
				return;
			}

			// With a base container set, only the domain extracted from its DN is searched.
			string domainName = Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(new DN(Scope.BaseContainer));
			ManagedDomain managedDomain = Context.ManagedDomainsUtils.GetDomain(domainName);
			managedDomains.Add(managedDomain);
		}
	}
}
