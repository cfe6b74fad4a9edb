/*
 * Creates list-view data providers for approval requests. When the incoming request carries
 * approval-request provider parameters, it loads the well-known approval requests container. It
 * then builds a searcher from the query parameters, attaches object creation parameters derived
 * from the requested columns, and wraps the executed search in plain provider parameters. Any
 * other provider parameter type yields null, so this factory produces no parameters for it.
 */
using System;
using System.Threading.Tasks;

using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests
{
  /// <summary>
  /// Provides list view data providers for approval requests.
  /// </summary>
  [ServiceRegistration(typeof(IListViewDataProviderFactory))]
  public class ApprovalRequestsListViewDataProviderFactory : ListViewDataProviderFactory<PlainListViewDataProviderCreateParams, PlainListViewDataProvider>
  {
    private readonly IDirectoryObjectProvider objectProvider;
    private readonly IApprovalRequestQueries approvalQueries;

    public ApprovalRequestsListViewDataProviderFactory(
      IDirectoryObjectProvider objectProvider,
      IApprovalRequestQueries approvalQueries,
      ListViewDataProviderFactoryContext context)
      : base(context)
    {
      this.approvalQueries = approvalQueries;
      this.objectProvider = objectProvider;
    }

    protected override async Task<PlainListViewDataProviderCreateParams?> GetCreateProviderParams(
      CreateDataSourceRequest request,
      IListViewColumnAdapterProvider? columnProvider)
    {
      // The type pattern also fails when DataProvider is null, so null takes the same early exit.
      if (request.DataProvider is not ApprovalRequestsDataProviderParamsDto providerParams)
      {
        return null;
      }

      // The fetch info comes from the request and the optional column provider, and it decides the
      // creation parameters below.
      var fetchInfo = BuildFetchInfo(request, columnProvider);

      var requestContainer = await this.objectProvider.GetWellKnownObjectAsync<IApprovalRequestContainer>(WellKnownDirectoryObject.ApprovalRequests);
      var createParams = this.GetCreateDirectoryObjectParameters(fetchInfo);
      var searcher = requestContainer.FindApprovalRequests(providerParams.QueryParams);
      // The parameters must be set before Execute2 so the objects the search returns are built
      // with them.
      searcher.CreateObjectParameters = createParams;
      // The searcher gets -1 when the request needs a total count, and 30 otherwise.
      return new PlainListViewDataProviderCreateParams(searcher.Execute2(request.TotalCountRequired ? -1 : 30));
    }
  }
}
