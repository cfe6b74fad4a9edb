/*
 * Creates list view data sources from a client model. It builds a column adapter provider, asks
 * each registered data provider factory in turn for a provider, and passes the first provider it
 * gets to the data source creator delegate. The model's sort, group, filter and state id go to the
 * delegate as well. The same column adapter provider goes to both the data provider and the data
 * source.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Common.Core.ListView.Controllers;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	public class ListViewDataSourceFactory : IListViewDataSourceFactory
	{
		private readonly Func<ListViewDataSourceCreateData, IListViewDataSource> dataSourceCreator;
		private readonly Func<IListViewColumnAdapterProvider> columnAdapterProviderCreator;
		private readonly IEnumerable<IListViewDataProviderFactory> dataProviderFactories;

		public ListViewDataSourceFactory(
			Func<ListViewDataSourceCreateData, IListViewDataSource> dataSourceCreator,
			Func<IListViewColumnAdapterProvider> columnAdapterProviderCreator,
			IEnumerable<IListViewDataProviderFactory> dataProviderFactories)
		{
			if (dataSourceCreator == null)
			{
				throw new ArgumentNullException("dataSourceCreator");
			}

			if (columnAdapterProviderCreator == null)
			{
				throw new ArgumentNullException("columnAdapterProviderCreator");
			}

			if (dataProviderFactories == null)
			{
				throw new ArgumentNullException("dataProviderFactories");
			}

			this.dataSourceCreator = dataSourceCreator;
			this.columnAdapterProviderCreator = columnAdapterProviderCreator;
			this.dataProviderFactories = dataProviderFactories;
		}

		public async Task<IListViewDataSource> Create(CreateListViewDataSourceModel createDataSourceModel)
		{
			if (createDataSourceModel == null)
			{
				throw new ArgumentNullException("createDataSourceModel");
			}

			var columnAdapterProvider = this.columnAdapterProviderCreator();
			var createDataProviderInfo = new CreateListViewDataProviderInfo(
				createDataSourceModel.DataProvider,
				createDataSourceModel.Columns,
				createDataSourceModel.Filter,
				columnAdapterProvider,
				createDataSourceModel.InitialItemLoadCount);

			IListViewDataProvider dataProvider = null;
			// Factories are tried in enumeration order and the first non-null provider wins; the
			// remaining factories are not called.
			foreach (var factory in this.dataProviderFactories)
			{
				dataProvider = await factory.CreateAsync(createDataProviderInfo);
				if (dataProvider != null)
				{
					break;
				}
			}

			// No factory produced a provider, which also happens when the factory list is empty.
			if (dataProvider == null)
			{
				throw new NotSupportedException();
			}

			// Sort and group come from the model's column settings, and the filter is passed both
			// here and to the data provider.
			var createData = new ListViewDataSourceCreateData(
				dataProvider,
				columnAdapterProvider,
				createDataSourceModel.Columns.SortBy,
				createDataSourceModel.Columns.GroupBy,
				createDataSourceModel.Filter,
				createDataSourceModel.StatePersistentId);
			return this.dataSourceCreator(createData);
		}
	}
}
