/*
 * Base for list view controllers. It requires authentication, keeps the injected data source
 * provider, and lets subclasses look up or remove data sources by Guid, passing both calls
 * straight to the provider. ListViewDataSourcesRoutePrefix is a route prefix constant available to
 * derived routes.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Core.Controllers.ListView;

[Authorize]
[ApiController]
public abstract class ListViewControllerBase : ControllerBase
{
    public const string ListViewDataSourcesRoutePrefix = "api/listView/dataSources";

    protected ListViewControllerBase(IListViewDataSourceProvider dataSourceProvider)
    {
        this.dataSourceProvider = dataSourceProvider;
    }

    protected IListViewDataSourceProvider DataSourceProvider => dataSourceProvider;

    protected IListViewDataSource GetDataSource(Guid id)
    {
        return DataSourceProvider.Get(id);
    }

    protected void RemovedDataSource(Guid id)
    {
        DataSourceProvider.Remove(id);
    }

    private readonly IListViewDataSourceProvider dataSourceProvider;
}
