/*
 * Finds users and contacts that share the authenticated user's department, and also the company
 * when one is set, excluding the user's own object. The same criteria go to one subtree searcher
 * per search root from GetSearchRoots, which limits the roots to the user's related domains, and
 * the searchers are aggregated.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.Directory.Search.Scopes
{
	[ServiceRegistration]
	public class
		MyDepartmentScopeDirectorySearcherBuilder : MyObjectsScopeDirectorySearcherBuilder<MyDepartmentScopeDto>
	{
		public MyDepartmentScopeDirectorySearcherBuilder(MyDepartmentScopeDto scope,
			ICreateDirectorySearcherContext context, ITopLevelDirectoryObjectProvider topObjectProvider,
			IAuthenticatedUserInfoProvider authUserInfoProvider)
			: base(scope, context, topObjectProvider, authUserInfoProvider)
		{
		}


		protected override IDirectorySearcher BuildSearcherCore()
		{
			var authUser = AuthUserInfoProvider.GetAuthUser();
			var department = authUser.GetPropertyValue<string>("department");
			Criteria searchCriteria;
			// Without a department value the criteria is void, and the app-specific restrictions
			// are not applied to it.
			if (string.IsNullOrEmpty(department))
			{
				searchCriteria = Criteria.CreateVoid();
			}
			else
			{
				var baseCriteria = new CompoundCriteriaItem
				{
					LogicalOperator = LogicalOperator.And,
					Items = { SimpleCriteriaItem.CreateEqual("department", department) }
				};
				var company = authUser.GetPropertyValue<string>("company");
				if (!string.IsNullOrEmpty(company))
				{
					baseCriteria.Add(SimpleCriteriaItem.CreateEqual("company", company));
				}

				const string objectGuid = "objectGuid";
				var guid = authUser.GetPropertyValue<Guid?>(objectGuid);
				// If the user object has no GUID, the user is not excluded from the results.
				if (guid.HasValue)
				{
					baseCriteria.Add(SimpleCriteriaItem.CreateNotEqual(objectGuid, guid.Value));
				}

				searchCriteria = new Criteria();
				// The user class gets a clone so the two classes do not share one criteria item
				// instance; contact takes the original.
				searchCriteria.AddType("user", baseCriteria.Clone());
				searchCriteria.AddType("contact", baseCriteria);

				searchCriteria = ApplyAppSpecificCriteria(searchCriteria, null);
			}

			// If no related domain is found, there are no roots and the aggregate is built from an
			// empty list.
			var rootObjects = GetSearchRoots();
			var desiredObjectSearchers = new List<IDirectorySearcher>(rootObjects.Count);
			foreach (var rootObject in rootObjects)
			{
				var searcher = rootObject.FindChildObject(true);
				searcher.Criteria = searchCriteria;
				desiredObjectSearchers.Add(searcher);
			}

			return CreateAggregatedSearcher(desiredObjectSearchers, false);
		}
	}
}
