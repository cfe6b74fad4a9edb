/*
 * Builds the list-view data source for approval requests by searching the children of the
 * well-known approval requests container. GetCreateProviderParams checks that the request carries
 * ApprovalRequestsDataProviderParamsDto and derives fetch info from the requested columns. It then
 * configures a searcher with object-creation parameters and with criteria that
 * IApprovalRequestQueries builds from the DTO's QueryParams. Finally it wraps the executed search
 * in PlainListViewDataProviderCreateParams.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.ValueAdapters;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.App.ApprovalRequests.Dto;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    [ServiceRegistration(typeof(IListViewDataProviderFactory))]
    public class ApprovalRequestsListViewDataProviderFactory : ListViewDataProviderFactory<PlainListViewDataProviderCreateParams, PlainListViewDataProvider>
    {
        private readonly IDirectoryObjectProvider objectProvider;
        private readonly IApprovalRequestQueries approvalQueries;

        public ApprovalRequestsListViewDataProviderFactory(IDirectoryObjectProvider objectProvider, IApprovalRequestQueries approvalQueries, ListViewDataProviderFactoryContext context)
            : base(context)
        {
            this.approvalQueries = approvalQueries;
            this.objectProvider = objectProvider;
        }

        protected override Task<PlainListViewDataProviderCreateParams> GetCreateProviderParams(CreateDataSourceRequest request, IListViewColumnAdapterProvider columnProvider)
        {
            // Any other provider DTO type yields a completed task whose result is null, without
            // throwing.
            if (request.DataProvider is not ApprovalRequestsDataProviderParamsDto providerParams)
            {
                return Task.FromResult<PlainListViewDataProviderCreateParams>(null);
            }

            // Fetch info comes from the request and its column adapters, and feeds the object
            // parameters built two lines below.
            var fetchInfo = BuildFetchInfo(request, columnProvider);
            // The search scope is this container's child objects, looked up on every call.
            var containerObj = objectProvider.GetWellKnownObjectFast(WellKnownDirectoryObject.AdaxesApprovalRequests);
            var objectParams = GetCreateDirectoryObjectParameters(fetchInfo);

            var searcher = containerObj.FindChildObject(false);
            searcher.CreateObjectParameters = objectParams;

            // Criteria and object parameters are both assigned before Execute2 is called below.
            searcher.Criteria = approvalQueries.BuildCriteria(providerParams.QueryParams);

            // TotalCountRequired true passes -1 to Execute2, and false passes 30.
            var queryLimit = request.TotalCountRequired ? -1 : 30;
            // The search runs here, synchronously, and its result is returned through
            // Task.FromResult rather than awaited.
            var createParams = new PlainListViewDataProviderCreateParams(searcher.Execute2(queryLimit));
            return Task.FromResult(createParams);
        }
    }
}
