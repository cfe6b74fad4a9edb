/*
 * Collects what ListViewDataSource needs at construction: the data provider and the column adapter
 * provider, which are required, the sort, group and filter settings, which may be null, and the id
 * used to look up persisted view state.
 */
using System;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	public class ListViewDataSourceCreateData
	{
		private readonly IListViewDataProvider dataProvider;
		private readonly IListViewColumnAdapterProvider columnAdapterProvider;
		private readonly ListViewSortParams sortBy;
		private readonly ListViewGroupParams groupBy;
		private readonly ListViewFilterParams filter;
		private readonly string statePersistentId;

		public ListViewDataSourceCreateData(
			IListViewDataProvider dataProvider,
			IListViewColumnAdapterProvider columnAdapterProvider,
			ListViewSortParams sortBy,
			ListViewGroupParams groupBy,
			ListViewFilterParams filter,
			string statePersistentId)
		{
			if (dataProvider == null)
			{
				throw new ArgumentNullException("dataProvider");
			}

			if (columnAdapterProvider == null)
			{
				throw new ArgumentNullException("columnAdapterProvider");
			}

			//NOTE: sortBy, groupBy, filter may be null

			this.sortBy = sortBy;
			this.groupBy = groupBy;
			this.filter = filter;
			this.columnAdapterProvider = columnAdapterProvider;
			this.dataProvider = dataProvider;
			// statePersistentId is not checked; ListViewDataSource passes it as it is to the state
			// provider's GetState.
			this.statePersistentId = statePersistentId;
		}
		public ListViewSortParams SortBy
		{
			get { return sortBy; }
		}

		public ListViewGroupParams GroupBy
		{
			get { return groupBy; }
		}

		public ListViewFilterParams Filter
		{
			get { return filter; }
		}

		public IListViewColumnAdapterProvider ColumnAdapterProvider
		{
			get { return columnAdapterProvider; }
		}

		public IListViewDataProvider DataProvider
		{
			get { return dataProvider; }
		}

		public string StatePersistentId
		{
			get { return this.statePersistentId; }
		}
	}
}
