/*
 * Carries the ready-made pieces a list view data source is created from: a data provider instance,
 * a column adapter provider, sort and group settings, an optional filter and a state id string.
 * Only the two providers are required; the other values are stored as given and may be null. Every
 * property returns its field unchanged, so the instance does not change after construction.
 */
using System;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public class ListViewDataSourceCreateData
	{
		#region Fields (6) 

		private readonly IListViewDataProvider dataProvider;

		private readonly IListViewColumnAdapterProvider columnAdapterProvider;

		private readonly ListViewSortParamsDto sortBy;

		private readonly ListViewGroupParamsDto groupBy;

		private readonly ListViewFilterParams filter;

		private readonly string statePersistentId;

		#endregion Fields 

		#region Constructors (1) 

		public ListViewDataSourceCreateData(IListViewDataProvider dataProvider, 
			IListViewColumnAdapterProvider columnAdapterProvider, ListViewSortParamsDto sortBy,
            ListViewGroupParamsDto groupBy, ListViewFilterParams filter, string statePersistentId)
		{
			// Both checks run before any field is assigned, so a failed check stores nothing.
			if (dataProvider == null)
			{
				throw new ArgumentNullException("dataProvider");
			}

			if (columnAdapterProvider == null)
			{
				throw new ArgumentNullException("columnAdapterProvider");
			}

			// Sort, group, filter and state id are not checked, so code that reads them must
			// handle null for each.
			this.sortBy = sortBy;
			this.groupBy = groupBy;
			this.filter = filter;
			this.columnAdapterProvider = columnAdapterProvider;
			this.dataProvider = dataProvider;
			this.statePersistentId = statePersistentId;
		}

		#endregion Constructors 

		#region Properties (6) 

		public ListViewSortParamsDto SortBy
		{
			get
			{
				return this.sortBy;
			}
		}

		public ListViewGroupParamsDto GroupBy
		{
			get
			{
				return this.groupBy;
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

		public IListViewDataProvider DataProvider
		{
			get
			{
				return this.dataProvider;
			}
		}

		public string StatePersistentId
		{
			get
			{
				return this.statePersistentId;
			}
		}

		#endregion Properties 
	}
}
