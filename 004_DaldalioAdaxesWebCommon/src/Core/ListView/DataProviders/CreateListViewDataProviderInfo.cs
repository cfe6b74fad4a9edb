/*
 * Bundles what is needed to create a list view data provider: its provider parameters, the
 * columns, an optional filter, a column adapter provider and the number of items to load first.
 * The constructor fixes every value, and the properties only read them back.
 */
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
public class CreateListViewDataProviderInfo
{
/// <summary>
/// Provider parameters, columns and the adapter provider must be non-null, or ArgumentNullException
/// is thrown; filter may be null, and the load count is stored unchecked, so zero or negative
/// values pass through.
/// </summary>
public CreateListViewDataProviderInfo(ListViewDataProviderParams providerParams, ListViewColumns columns, ListViewFilterParams filter, IListViewColumnAdapterProvider columnAdapterProvider, int initialItemLoadCount)
{
if (providerParams == null)
{
throw new System.ArgumentNullException("providerParams");
}
if (columns == null)
{
throw new System.ArgumentNullException("columns");
}
if (columnAdapterProvider == null)
{
throw new System.ArgumentNullException("columnAdapterProvider");
}
this.providerParams = providerParams;
this.columns = columns;
this.filter = filter;
this.columnAdapterProvider = columnAdapterProvider;
this.initialItemLoadCount = initialItemLoadCount;
}

public ListViewDataProviderParams ProviderParams
{
get
{
return this.providerParams;
}
}

public ListViewColumns Columns
{
get
{
return this.columns;
}
}

public ListViewFilterParams Filter
{
get
{
return this.filter;
}
}

public IListViewColumnAdapterProvider ColumnAdapterProvider
{
get
{
return this.columnAdapterProvider;
}
}

public int InitialItemLoadCount
{
get
{
return this.initialItemLoadCount;
}
}

private ListViewDataProviderParams providerParams;
private ListViewColumns columns;
private ListViewFilterParams filter;
private IListViewColumnAdapterProvider columnAdapterProvider;
private int initialItemLoadCount;
}
}
