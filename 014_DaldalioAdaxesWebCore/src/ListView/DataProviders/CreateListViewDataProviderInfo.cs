/*
 * Bundles what a data provider is created with: provider parameters, columns, an optional filter,
 * a column adapter provider and an initial item load count. The constructor checks the values and
 * stores them, and each property returns its field with no further logic.
 */
using System;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
	public class CreateListViewDataProviderInfo
	{
		#region Fields (5) 

		private readonly ListViewDataProviderParams providerParams;

		private readonly ListViewColumnsDto columns;

		private readonly ListViewFilterParams filter;

		private readonly IListViewColumnAdapterProvider columnAdapterProvider;

		private readonly int initialItemLoadCount;

		#endregion Fields 

		#region Constructors (1) 

		public CreateListViewDataProviderInfo(ListViewDataProviderParams providerParams, 
			ListViewColumnsDto columns, ListViewFilterParams filter, 
			IListViewColumnAdapterProvider columnAdapterProvider, int initialItemLoadCount)
		{
			// Provider parameters, columns and the column adapter provider are required and throw
			// ArgumentNullException naming the argument; the filter may be null.
			if (providerParams == null)
			{
				throw new ArgumentNullException("providerParams");
			}

			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}

			if (columnAdapterProvider == null)
			{
				throw new ArgumentNullException("columnAdapterProvider");
			}

			this.providerParams = providerParams;
			this.columns = columns;
			this.filter = filter;
			this.columnAdapterProvider = columnAdapterProvider;
			// The count is stored as given, because this constructor applies no range check to it.
			this.initialItemLoadCount = initialItemLoadCount;
		}

		#endregion Constructors 

		#region Properties (5) 

		public ListViewDataProviderParams ProviderParams
		{
			get
			{
				return this.providerParams;
			}
		}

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

		#endregion Properties 
	}
}
