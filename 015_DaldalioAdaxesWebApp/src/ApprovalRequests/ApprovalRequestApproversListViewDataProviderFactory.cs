/*
 * Builds list-view data for the approvers of one approval request. Only requests whose data
 * provider parameters are the approvers type are handled. For those, the approval request is
 * loaded from the well-known approval request container and its approver GUIDs become search
 * criteria. A searcher over descendants of the top-level objects then runs with those criteria,
 * and its result is wrapped as plain provider parameters. The factory is registered as an
 * IListViewDataProviderFactory.
 */
using System;
using System.Threading.Tasks;

using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Id;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;


namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
	[ServiceRegistration(typeof(IListViewDataProviderFactory))]
	public class ApprovalRequestApproversListViewDataProviderFactory
		: ListViewDataProviderFactory<PlainListViewDataProviderCreateParams, PlainListViewDataProvider>
	{
		private readonly IDirectoryObjectProvider admObjectProvider;
		private readonly IDirectorySearcherFactory directorySearcherFactory;
		private readonly ITopLevelDirectoryObjectProvider topLevelObjectProvider;


		public ApprovalRequestApproversListViewDataProviderFactory(
				IDirectoryObjectProvider admObjectProvider,
				IDirectorySearcherFactory directorySearcherFactory,
				ITopLevelDirectoryObjectProvider topLevelObjectProvider,
				ListViewDataProviderFactoryContext context)
			: base(context)
		{
			this.admObjectProvider = admObjectProvider ?? throw new ArgumentNullException(nameof(admObjectProvider));
			this.directorySearcherFactory = directorySearcherFactory ?? throw new ArgumentNullException(nameof(directorySearcherFactory));
			this.topLevelObjectProvider = topLevelObjectProvider ?? throw new ArgumentNullException(nameof(topLevelObjectProvider));
		}


		/// <summary>
		/// Returns null, building nothing, when the request's data provider parameters are not
		/// ApproversDataProviderParamsDto; otherwise it resolves the approvers and runs a search
		/// for them.
		/// </summary>
		protected override async Task<PlainListViewDataProviderCreateParams?> GetCreateProviderParams(CreateDataSourceRequest request,
			IListViewColumnAdapterProvider columnProvider)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));
			ExceptionHelper.ThrowIfNull(columnProvider, nameof(columnProvider));

			if (!(request.DataProvider is ApproversDataProviderParamsDto approverProviderParams))
				return null;

			// The approval request is found by its ID inside the well-known approval request
			// container and then asked for its approver GUIDs.
			var container = await admObjectProvider.GetWellKnownObjectAsync<IApprovalRequestContainer>(
				WellKnownDirectoryObject.ApprovalRequestContainer);

			var approval = container.GetApprovalRequest(approverProviderParams.ApprovalRequestId);
			var approverGuids = await approval.GetApproverGuidsAsync();

			var fetchInfo = BuildFetchInfo(request, columnProvider);

			// With zero approvers a void criteria is used instead of building criteria from an
			// empty GUID list; with one or more GUIDs, the criteria is created from them and "*"
			// as given.
			CriteriaDto criteria = approverGuids.Length > 0
				? Criteria.Create(approverGuids, "*").ToDto()
				: Criteria.CreateVoid().ToDto();

			// The search covers descendants of the top-level objects filtered by the criteria, and
			// found objects are created with parameters derived from the columns the list view
			// fetches.
			var searchScope = topLevelObjectProvider.CreateDescendantsSearchScope(criteria);
			var objectCreationParams = GetCreateDirectoryObjectParameters(fetchInfo);
			var searcher = directorySearcherFactory.CreateSearcher(searchScope, objectCreationParams);
			return new PlainListViewDataProviderCreateParams(searcher.Execute2(request.TotalCountRequired ? -1 : 30));
		}
	}
}
