/*
 * Builds the data source for a list view of the approvers of one approval request. It finds the
 * request in the well-known approval requests container by the id in the client's parameters and
 * reads the request's approver GUIDs. It turns those GUIDs into search criteria, applies them to a
 * search scope over the descendants of the top-level objects, and creates a searcher whose DTOs
 * carry the properties needed by the requested columns. The searcher's result is wrapped in plain
 * list view provider parameters.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests;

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
        this.admObjectProvider =
            admObjectProvider ?? throw new ArgumentNullException(nameof(admObjectProvider));

        this.directorySearcherFactory = directorySearcherFactory ??
                                        throw new ArgumentNullException(nameof(directorySearcherFactory));
        this.topLevelObjectProvider = topLevelObjectProvider ??
                                      throw new ArgumentNullException(nameof(topLevelObjectProvider));
    }

    protected override async Task<PlainListViewDataProviderCreateParams> GetCreateProviderParams(
        CreateDataSourceRequest request, IListViewColumnAdapterProvider columnProvider)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));
        ExceptionHelper.ThrowIfNull(columnProvider, nameof(columnProvider));

        // Any other kind of data provider parameters yields null instead of an exception.
        if (request.DataProvider is not ApproversDataProviderParamsDto approverProviderParams)
        {
            return null;
        }

        // The request is looked up inside the well-known approval requests container by the id
        // sent in the provider parameters.
        IApprovalRequestContainer approvalRequestContainer =
            await admObjectProvider.GetWellKnownObjectAsync<IApprovalRequestContainer>(WellKnownDirectoryObject
                .ApprovalRequests);

        IApprovalRequest approvalRequest =
            approvalRequestContainer.GetApprovalRequest(approverProviderParams.ApprovalRequestId);

        var approverGuids = await approvalRequest.GetApproverGuidsAsync();

        // The fetch info is built from the request's columns and decides which properties the DTOs
        // of the found objects are created with.
        var fetchInfo = BuildFetchInfo(request, columnProvider);
        // An empty approver list takes the CreateVoid branch instead of passing an empty GUID
        // array to Criteria.Create.
        var searchCriteria = approverGuids.Length != 0
            ? Criteria.Create(approverGuids, "*").ToDto()
            : Criteria.CreateVoid().ToDto();

        // The scope covers descendants of the top-level objects, narrowed by the criteria built
        // above.
        var searchScope = topLevelObjectProvider.CreateDescendantsSearchScope(searchCriteria);

        Common.Dto.CreateDirectoryObjectDtoParameters creationParams = GetCreateDirectoryObjectParameters(fetchInfo);

        var searcher = directorySearcherFactory.CreateSearcher(searchScope, creationParams);

        // Execute2 gets -1 when the client asked for a total count and 30 otherwise.
        return new PlainListViewDataProviderCreateParams(searcher.Execute2(request.TotalCountRequired ? -1 : 30));
    }
}
