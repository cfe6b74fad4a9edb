/*
 * Serves selection state for a list-view data source whose GUID sits in the route. Each action
 * looks the source up through GetDataSource and delegates status, selected ids, selecting, copying
 * and unselecting to it.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Controllers.ListView;

/// <summary>
/// Provides selection for data sources.
/// </summary>
[Route("api/listView/dataSources/{id}/selection")]
public class ListViewSelectionController : ListViewControllerBase
{
    public ListViewSelectionController(IListViewDataSourceProvider dataSourceProvider)
        : base(dataSourceProvider)
    {
    }

    [HttpGet("status")]
    [NoSignIsAllowed]
    public ListViewSelectionStatus GetSelectionStatus(Guid id)
    {
        var dataSource = GetDataSource(id);

        var selectionStatus = dataSource.GetSelectionStatus();
        return selectionStatus;
    }

    [HttpGet("ids")]
    [NoSignIsAllowed]
    public int[] GetSelectedItemIds(Guid id)
    {
        var dataSource = GetDataSource(id);

        return dataSource.GetSelectedItemIds();
    }

    [HttpPost("select")]
    public Task SelectItems(SelectItemsRequest request)
    {
        ExceptionHelper.ThrowIfNull(request);
        var id = request.Id;

        var dataSource = GetDataSource(id);

        return dataSource.SelectItems(request.Body.Criteria, request.Body.UnselectOther);
    }

    [HttpPost("copyFrom")]
    public Task CopyFrom(CopySelectionFromRequest request)
    {
        ExceptionHelper.ThrowIfNull(request);
        var id = request.Id;
        var dataSource = GetDataSource(id);
        // The source to copy from is resolved through the same GetDataSource lookup as the target.
        // Its id comes from the request body rather than the route.
        var copyFrom = GetDataSource(request.Body.CopyFrom);

        return dataSource.CopySelectionFromAsync(copyFrom);
    }

    [HttpPost("unselect")]
    public void ToggleItemSelection(UnselectItemsRequest request)
    {
        ExceptionHelper.ThrowIfNull(request);
        var id = request.Id;

        var dataSource = GetDataSource(id);

        // Only unselects the items listed in the body; this action never selects anything.
        dataSource.UnselectItems(request.Body.Items);
    }
}
