/*
 * Base for factories that build list-view data providers asynchronously, offering two helpers a
 * subclass can chain. BuildFetchInfo gathers what the visible, sort, group and filter columns need
 * into one fetch description. GetCreateDirectoryObjectParameters turns that description's data
 * field names into directory-object creation parameters through the injected factory delegate.
 */
using System;

using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    public abstract class ListViewDataProviderFactory : IListViewDataProviderFactory
    {
        private readonly CreateDirectoryObjectParametersFactory createDirectoryObjectParamsFactory;

        protected ListViewDataProviderFactory(CreateDirectoryObjectParametersFactory createDirectoryObjectParamsFactory)
        {
            if (createDirectoryObjectParamsFactory == null)
            {
                throw new ArgumentNullException("createDirectoryObjectParamsFactory");
            }

            this.createDirectoryObjectParamsFactory = createDirectoryObjectParamsFactory;
        }

        public abstract System.Threading.Tasks.Task<IListViewDataProvider> CreateAsync(CreateListViewDataProviderInfo createInfo);

        protected static ListViewItemFetchInfo BuildFetchInfo(CreateListViewDataProviderInfo createInfo)
        {
            if (createInfo == null)
            {
                throw new ArgumentNullException("createInfo");
            }

            ListViewItemFetchInfoBuilder fetchInfoBuilder = new ListViewItemFetchInfoBuilder();

            // Each key is resolved to its column adapter, and the adapter decides which fields it
            // adds to the shared builder.
            foreach (string colKey in createInfo.Columns.VisibleColumns)
            {
                createInfo.ColumnAdapterProvider.GetAdapter(colKey).AddRequiredFetchInfo(fetchInfoBuilder);
            }

            // make sure the sorting and grouping columns are included in the fetch info
            if (createInfo.Columns.SortBy != null)
            {
                createInfo.ColumnAdapterProvider.GetAdapter(createInfo.Columns.SortBy.Column).AddRequiredFetchInfo(fetchInfoBuilder);
            }

            if (createInfo.Columns.GroupBy != null)
            {
                createInfo.ColumnAdapterProvider.GetAdapter(createInfo.Columns.GroupBy.Column).AddRequiredFetchInfo(fetchInfoBuilder);
            }

            // make sure the columns that are used for filtering are included in the fetch info
            if (createInfo.Filter != null)
            {
                if (createInfo.Filter.ItemFilter != null)
                {
                    // we don't know what properties item filter might require
                    fetchInfoBuilder.SetFetchItems();
                }

                // ColumnFilters is iterated without a null check, so a filter must supply a
                // collection, possibly empty.
                foreach (var columnFilter in createInfo.Filter.ColumnFilters)
                {
                    createInfo.ColumnAdapterProvider.GetAdapter(columnFilter.Column).AddRequiredFetchInfo(fetchInfoBuilder);
                }
            }

            return fetchInfoBuilder.GetResult();
        }

        protected CreateDirectoryObjectParameters GetCreateDirectoryObjectParameters(ListViewItemFetchInfo fetchInfo)
        {
            // A null fetchInfo passes null properties to the factory; the thumbnail mode is always
            // None.
            string[] fetchProperties = null;
            if (fetchInfo != null)
            {
                fetchProperties = System.Linq.Enumerable.ToArray(fetchInfo.DataFieldNames);
            }

            return this.createDirectoryObjectParamsFactory.Invoke(fetchProperties, FetchDirectoryObjectThumbnailMode.None);
        }
    }
}
