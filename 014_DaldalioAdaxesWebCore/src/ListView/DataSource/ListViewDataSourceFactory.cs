/*
 * Builds a list view data source from a request. It creates a new column adapter provider, asks
 * each registered data provider factory in turn for a provider until one returns non-null, and
 * hands the completed parameters to the injected data source creator. If no factory produces a
 * provider, NotSupportedException is thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

[ServiceRegistration(typeof(IListViewDataSourceFactory))]
public class ListViewDataSourceFactory : IListViewDataSourceFactory
{
	private readonly Func<CreateListViewDataSourceParams, IListViewDataSource> dataSourceCreator;
	private readonly Func<IListViewColumnAdapterProvider> columnAdapterProviderCreator;
	private readonly IEnumerable<IListViewDataProviderFactory> dataProviderFactories;

	public ListViewDataSourceFactory(
		Func<CreateListViewDataSourceParams, IListViewDataSource> dataSourceCreator,
		Func<IListViewColumnAdapterProvider> columnAdapterProviderCreator,
		IEnumerable<IListViewDataProviderFactory> dataProviderFactories)
	{
		this.dataSourceCreator = dataSourceCreator;
		this.columnAdapterProviderCreator = columnAdapterProviderCreator;
		this.dataProviderFactories = dataProviderFactories;
	}

	public async Task<IListViewDataSource> Create(CreateDataSourceRequest request)
	{
		if (request == null)
		{
			throw new ArgumentNullException(nameof(request));
		}

		var createParams = new CreateListViewDataSourceParams()
		{
			Request = request,
			ColumnAdapterProvider = columnAdapterProviderCreator(),
		};

		// Factories are tried in the order the enumerable gives them, and the first non-null
		// provider is used; later factories are never called.
		foreach (var factory in dataProviderFactories)
		{
			// Each factory receives the parameters, including the adapter provider, and can read
			// the request to decide whether it applies.
			createParams.DataProvider = await factory.CreateAsync(createParams);
			if (createParams.DataProvider != null)
			{
				break;
			}
		}

		if (createParams.DataProvider == null)
		{
			throw new NotSupportedException();
		}

		return dataSourceCreator(createParams);
	}
}
