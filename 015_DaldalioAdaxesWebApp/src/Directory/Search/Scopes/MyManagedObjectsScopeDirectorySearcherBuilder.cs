/*
 * Finds the objects whose GUIDs are listed in the authenticated user's adm-ManagedObjectsGuid
 * property. One subtree searcher per search root carries the same criteria. Roots are taken with
 * all domains allowed, so every on-premises managed domain is searched along with the user's own.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Criteria;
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
		MyManagedObjectsScopeDirectorySearcherBuilder : MyObjectsScopeDirectorySearcherBuilder<
			MyManagedObjectsScopeDto>
	{
		public MyManagedObjectsScopeDirectorySearcherBuilder(MyManagedObjectsScopeDto scope,
			ICreateDirectorySearcherContext context,
			ITopLevelDirectoryObjectProvider topObjectProvider, IAuthenticatedUserInfoProvider authUserInfoProvider)
			: base(scope, context, topObjectProvider, authUserInfoProvider)
		{
		}

		protected override IDirectorySearcher BuildSearcherCore()
		{
			var authUser = AuthUserInfoProvider.GetAuthUser();
			Criteria searchCriteria;
			var managedObjectsGuid = authUser.GetPropertyValues<System.Guid>("adm-ManagedObjectsGuid");
			// A null property value gives a void criteria, which skips the app-specific
			// restrictions.
			if (managedObjectsGuid != null)
			{
				searchCriteria = Criteria.Create(managedObjectsGuid);
				searchCriteria = ApplyAppSpecificCriteria(searchCriteria, null);
			}
			else
			{
				searchCriteria = Criteria.CreateVoid();
			}

			var rootObjects = GetSearchRoots(true);
			var searchers = new List<IDirectorySearcher>();
			foreach (var rootObject in rootObjects)
			{
				var searcher = rootObject.FindChildObject(true);
				searcher.Criteria = searchCriteria;
				searchers.Add(searcher);
			}

			return CreateAggregatedSearcher(searchers, false);
		}
	}
}
