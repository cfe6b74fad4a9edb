/*
 * Bundles the inputs for building a list view data source. The creation request and the column
 * adapter provider must be set at construction, while the data provider is optional and can be set
 * later.
 */
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.Dto;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

public class CreateListViewDataSourceParams
{
    public required CreateDataSourceRequest Request { get; init; }

    public required IListViewColumnAdapterProvider ColumnAdapterProvider { get; init; }

    public IListViewDataProvider DataProvider { get; set; }

}
