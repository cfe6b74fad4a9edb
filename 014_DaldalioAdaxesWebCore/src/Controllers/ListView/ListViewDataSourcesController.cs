/*
 * Exposes HTTP endpoints over server-side list-view data sources, each addressed by the GUID that
 * Create returns. Every other action resolves the source through the base class's GetDataSource
 * and forwards sorting, grouping, filtering, viewport and item reads, field values, summary,
 * refresh and keep-alive to it. Remove drops the source. Reads and touch carry NoSignIsAllowed,
 * while create, sort, group, filter, toggle, refresh and remove do not.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Dto;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.Http;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Controllers.ListView;

[Route("api/listView/dataSources")]
public class ListViewDataSourcesController : ListViewControllerBase
{
    public ListViewDataSourcesController(IListViewDataSourceProvider dataSourceProvider)
        : base(dataSourceProvider)
    {
    }

    /// <summary>
    /// Registers a new data source with the provider and returns its id. Later calls in this
    /// controller and in the selection controller pass that id in the route.
    /// </summary>
    [HttpPost]
    public Task<Guid> Create(CreateDataSourceRequest request)
    {
        ExceptionHelper.ThrowIfNull(request);
        return DataSourceProvider.Add(request);
    }

    [HttpPut("{id:guid}/sortBy")]
    public void SetSortBy(SetSortByRequest request)
    {
        ExceptionHelper.ThrowIfNull(request);
        GetDataSource(request.Id).SetSortBy(request.Body.Value);
    }

    [HttpPut("{id:guid}/groupBy")]
    public void SetGroupBy(SetGroupByRequest request)
    {
        ExceptionHelper.ThrowIfNull(request);
        GetDataSource(request.Id).SetGroupBy(request.Body.Value);
    }

    [HttpPut("{id:guid}/filter")]
    public void SetFilter(Guid id, ListViewFilterParamsDto? newValue)
    {
        // A null body clears the filter: null is passed on instead of being converted through
        // FromDto.
        GetDataSource(id).SetFilter(newValue == null ? null : ListViewFilterParams.FromDto(newValue));
    }

    [HttpPut("{id:guid}/toggleGroup")]
    public void ToggleGroup(Guid id, SetListViewGroupStateModel parameters)
    {
        if (parameters == null)
            throw new ArgumentNullException(nameof(parameters));

        var dataSource = GetDataSource(id);

        // With a group id, only that group changes; without one, every group gets the same state.
        // For example, a null GroupId with IsCollapsed true collapses all groups.
        if (parameters.GroupId is not null)
        {
            dataSource.ToggleGroup((int)parameters.GroupId, parameters.IsCollapsed);
        }
        else
        {
            dataSource.ToggleAllGroups(parameters.IsCollapsed);
        }
    }

    [HttpGet("{id:guid}/viewport")]
    [NoSignIsAllowed]
    public async Task<ListViewViewport> GetViewport(Guid id, ListViewAnchor anchor, int countBefore, int countAfter, CancellationToken cancellationToken)
    {
        if (anchor is null)
            throw new ArgumentNullException(nameof(anchor));
        // Zero is accepted for either count; only negative values are rejected, and this happens
        // before the data source is looked up.
        if (countBefore < 0)
            throw new ArgumentOutOfRangeException(nameof(countBefore));
        if (countAfter < 0)
            throw new ArgumentOutOfRangeException(nameof(countAfter));

        var dataSource = GetDataSource(id);
        return await dataSource.GetViewportAsync(anchor, countBefore, countAfter, cancellationToken);
    }

    [HttpGet("{id:guid}/groups")]
    [NoSignIsAllowed]
    public string[] GetGroups(Guid id, [ModelBinder(typeof(CommaDelimitedArrayModelBinder))] int[] groupIds)
    {
        // groupIds is bound by CommaDelimitedArrayModelBinder; a null binding is rejected here
        // rather than passed to the source.
        if (groupIds is null)
            throw new ArgumentNullException(nameof(groupIds));

        var dataSource = GetDataSource(id);

        return dataSource.GetGroups(groupIds);
    }

    [HttpGet("{id:guid}/items")]
    [NoSignIsAllowed]
    public async Task<ListItems.ListItem[]> GetItems(Guid id, [ModelBinder(typeof(CommaDelimitedArrayModelBinder))] int[] itemIds, CancellationToken cancellationToken)
    {
        if (itemIds is null)
            throw new ArgumentNullException(nameof(itemIds));

        var dataSource = GetDataSource(id);

        var items = await dataSource.GetItemsAsync(itemIds, cancellationToken);
        return items;
    }

    [HttpGet("{id:guid}/dataFields")]
    [NoSignIsAllowed]
    public async Task<ListViewColumnValuesDto[][]> GetDataFieldValues(Guid id, [ModelBinder(typeof(CommaDelimitedArrayModelBinder))] int[] itemIds, [ModelBinder(typeof(CommaDelimitedArrayModelBinder))] string[] dataFieldNames, CancellationToken cancellationToken)
    {
        if (itemIds is null)
            throw new ArgumentNullException(nameof(itemIds));
        if (dataFieldNames is null)
            throw new ArgumentNullException(nameof(dataFieldNames));

        var dataSource = GetDataSource(id);

        var values = await dataSource.GetDataFieldValuesAsync(itemIds, dataFieldNames, cancellationToken);
        return values;
    }

    [HttpGet("{id:guid}/dataFieldAllValues")]
    [NoSignIsAllowed]
    public async Task<object[]> GetAllDataFieldValues(Guid id, int itemId, string dataFieldName, CancellationToken cancellationToken)
    {
        // Null or empty field names are rejected here, while itemId is passed through without a
        // range check.
        ExceptionHelper.ThrowIfNullOrEmpty(dataFieldName);

        var dataSource = GetDataSource(id);

        return await dataSource.GetDataFieldAllValuesAsync(itemId, dataFieldName, cancellationToken);
    }

    [HttpGet("{id:guid}/areAllItemsLoaded")]
    [NoSignIsAllowed]
    public Task<bool> AreAllItemsLoaded(Guid id, CancellationToken cancellationToken)
    {
        var dataSource = GetDataSource(id);

        // The response waits on the source's WaitForLoadAllItems task, with the request's
        // cancellation token passed through.
        return dataSource.WaitForLoadAllItems(cancellationToken);
    }

    [HttpGet("{id:guid}/summary")]
    [NoSignIsAllowed]
    public async Task<ListViewSummaryDto> GetSummary(Guid id, CancellationToken cancellationToken)
    {
        var dataSource = GetDataSource(id);

        var summaryDto = await dataSource.GetSummary(cancellationToken);
        return summaryDto;
    }

    [HttpPost("{id:guid}/refresh")]
    public ListItemsChanges Refresh(RefreshListViewItemsRequest request)
    {
        ExceptionHelper.ThrowIfNull(request);
        var id = request.Id;

        var dataSource = GetDataSource(id);

        // Forwards the two check flags and the item ids from the body, and returns the resulting
        // ListItemsChanges unchanged.
        var res = dataSource.Refresh(request.Body.CheckModified, request.Body.CheckDeleted, request.Body.ItemIds);

        return res;
    }

    [HttpPost("{id:guid}/touch")]
    [NoSignIsAllowed]
    public void Renew(Guid id)
    {
        var dataSource = GetDataSource(id);
        // Ping is the only call here, so a client can keep a source alive without reading any
        // data.
        dataSource.Ping();
    }

    [HttpDelete("{id:guid}")]
    public void Remove(Guid id)
    {
        // Delegates to the base class's RemovedDataSource; no lookup or existence check is done in
        // this action.
        RemovedDataSource(id);
    }
}
