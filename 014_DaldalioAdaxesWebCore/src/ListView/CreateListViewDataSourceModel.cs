/*
 * Holds the inputs for building a list view data source: the column set, an optional filter, the
 * data provider parameters, how many items to load first, and a state id string. The constructor
 * checks them once, and every property returns the stored field, so the values cannot change after
 * construction.
 */
using System;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView
{
	public class CreateListViewDataSourceModel
	{
		#region Fields (5) 

		private readonly ListViewColumnsDto columns;

		private readonly ListViewFilterParams filter;

		private readonly ListViewDataProviderParams dataProvider;

		private readonly int initialItemLoadCount;

		private readonly string statePersistentId;

		#endregion Fields 

		#region Constructors (1) 

		public CreateListViewDataSourceModel(ListViewColumnsDto columns, ListViewFilterParams filter, 
			ListViewDataProviderParams dataProvider, int initialItemLoadCount, string statePersistentId)
		{
			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}

			if (dataProvider == null)
			{
				throw new ArgumentNullException("dataProvider");
			}

			// Zero is accepted, so a caller may ask for no items on first load; a negative count
			// throws before any field is assigned.
			if (initialItemLoadCount < 0)
			{
				throw new ArgumentOutOfRangeException("initialItemLoadCount");
			}

			this.columns = columns;
			this.filter = filter;
			this.dataProvider = dataProvider;
			this.initialItemLoadCount = initialItemLoadCount;
			this.statePersistentId = statePersistentId;
		}

		#endregion Constructors 

		#region Properties (5) 

		public ListViewColumnsDto Columns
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

		public ListViewDataProviderParams DataProvider
		{
			get
			{
				return this.dataProvider;
			}
		}

		public int InitialItemLoadCount
		{
			get
			{
				return this.initialItemLoadCount;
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
