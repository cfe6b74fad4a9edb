/*
 * Builds the searcher for the basket scope by matching the GUIDs the basket holds. Two searchers
 * carry the same GUID criteria: one across all managed domains with restrictions applied for no
 * base DN, and one under the default domain with restrictions applied for that domain's DN. Both
 * are then combined into one aggregated searcher.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Basket;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
	[ServiceRegistration]
	public class BasketScopeDirectorySearcherBuilder : ScopeDirectorySearcherBuilder<BasketScopeDto>
	{
		private readonly IBasket basket;

		public BasketScopeDirectorySearcherBuilder(BasketScopeDto scope, ICreateDirectorySearcherContext context,
			IBasket basket) : base(scope, context)
		{
			if (context == null)
			{
				throw new ArgumentNullException(nameof(context));
			}

			this.basket = basket;
		}

		protected override IDirectorySearcher BuildSearcherCore()
		{
			IReadOnlyList<Guid> objectGuids = basket.GetObjectGuids();

			Criteria originalCriteria;
			// An empty basket becomes a void criteria, which both searchers then carry.
			if (objectGuids.Count == 0)
			{
				originalCriteria = Criteria.CreateVoid();
			}
			else
			{
				originalCriteria = Criteria.Create(objectGuids);
			}

			var forest = Context.DirectoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.ManagedDomains);
			var crossDomainSearch = forest.As<ICrossDomainSearch>();

			var resultList = new List<IDirectorySearcher>(2);
			var forestSearcher = crossDomainSearch.FindInAllDomains();
			forestSearcher.Criteria = ApplyAppSpecificCriteria(originalCriteria, null);

			resultList.Add(forestSearcher);

			// If the default domain object cannot be found, the domain searcher is skipped and the
			// forest searcher goes into the aggregate alone.
			try
			{
				var defaultDomain =
					Context.DirectoryObjectProvider.GetWellKnownObject(WellKnownDirectoryObject.DefaultDomain);

				var domainSearcher = defaultDomain.FindChildObject(true);
				domainSearcher.Criteria = ApplyAppSpecificCriteria(originalCriteria, defaultDomain.GetObjectDN());

				resultList.Add(domainSearcher);
			}
			catch (DirectoryObjectNotFoundException)
			{
			}

			return CreateAggregatedSearcher(resultList, false);
		}
	}
}
