using Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using System;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.Controllers
{
    /// <summary>
    /// Encapsulates list view data source parameters
    /// </summary>
    public class CreateListViewDataSourceModel
    {
        private ListViewColumns columns;
        private ListViewFilterParams filter;
        private ListViewDataProviderParams dataProvider;
        private int initialItemLoadCount;
        private string statePersistentId;

        /// <summary>
        /// Initializes new instance of the <see cref="CreateListViewDataSourceModel"/>
        /// </summary>
        public CreateListViewDataSourceModel(
            ListViewColumns columns,
            ListViewFilterParams filter,
            ListViewDataProviderParams dataProvider,
            int initialItemLoadCount,
            string statePersistentId)
        {
            // The filter is allowed to be null, which means no client filter is applied. The
            // columns and the data provider settings are required.
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            if (dataProvider == null)
            {
                throw new ArgumentNullException("dataProvider");
            }

            // Zero is valid and means Create fills no items up front. A negative count is rejected
            // here so it never reaches the data source.
            if (initialItemLoadCount < 0)
            {
                throw new ArgumentOutOfRangeException("initialItemLoadCount");
            }

            this.columns = columns;
            this.filter = filter;
            this.dataProvider = dataProvider;
            this.initialItemLoadCount = initialItemLoadCount;
            // StatePersistentId is allowed to be null, in which case no state key is supplied and
            // the view is not tied to any saved state.
            this.statePersistentId = statePersistentId;
        }

        /// <summary>
        /// Column definitions.
        /// </summary>
        public ListViewColumns Columns
        {
            get { return columns; }
        }

        /// <summary>
        /// Client filter.
        /// </summary>
        public ListViewFilterParams Filter
        {
            get { return filter; }
        }

        /// <summary>
        /// Settings of <see cref="IListViewDataProvider"/> that'll fetch ListView's
        /// data.
        /// </summary>
        public ListViewDataProviderParams DataProvider
        {
            get { return dataProvider; }
        }

        /// <summary>
        /// Count of list view items that'll be filled just when
        /// <see cref="ListViewDataSourcesController.Create"/> executes.
        /// </summary>
        public int InitialItemLoadCount
        {
            get { return initialItemLoadCount; }
        }

        /// <summary>
		/// Identifier to store ListView's state and restore it next time
		/// </summary>
		public string StatePersistentId
		{
			get { return statePersistentId; }
		}
	}
}
