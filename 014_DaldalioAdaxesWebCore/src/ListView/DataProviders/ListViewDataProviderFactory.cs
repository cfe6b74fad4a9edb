/*
 * Builds list view data providers from a data source request. CreateAsync asks the derived class
 * for provider parameters through GetCreateProviderParams. It then copies the request's custom
 * display names onto those parameters and hands them to the ProviderCreator delegate. Derived
 * classes can call BuildFetchInfo to gather what the column adapters need prefetched for the
 * visible, sort, group and filter columns. GetCreateDirectoryObjectParameters then turns that
 * fetch info into directory object parameters through the shared context's factory.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
    /// <summary>
    /// Base class for list view data provider factories.
    /// </summary>
    /// <typeparam name="TCreateParams">A type of list view data provider create parameters class.</typeparam>
    /// <typeparam name="TProvider">A type of list view data provider.</typeparam>
    public abstract class ListViewDataProviderFactory<TCreateParams, TProvider> : IListViewDataProviderFactory
        where TCreateParams : ListViewDataProviderCreateParams
        where TProvider : IListViewDataProvider
    {
        //a chunk of items is requested from a search session, when the threshold value is reached
        protected const int SearchListItemsRemainingItemsThreshold = 30;

        /// <summary>
        /// Set once in the constructor and exposed to derived classes through Context;
        /// GetCreateDirectoryObjectParameters reads its CreateObjectParamsFactory.
        /// </summary>
        private readonly ListViewDataProviderFactoryContext context;

        /// <summary>
        /// Initializes an instance of the factory.
        /// </summary>
        /// <param name="context">Provider factory context. This parameter cannot be null.</param>
        protected ListViewDataProviderFactory(ListViewDataProviderFactoryContext context)
        {
            this.context = context;
        }

        /// <inheritdoc/>
        public async Task<IListViewDataProvider> CreateAsync(CreateListViewDataSourceParams createParams)
        {
            ExceptionHelper.ThrowIfNull(createParams, nameof(createParams));

            var providerParams = await this.GetCreateProviderParams(createParams.Request, createParams.ColumnAdapterProvider);
            // A null result from the derived factory means no provider is built: ProviderCreator
            // is not called and the caller receives null.
            if (providerParams == null)
            {
                return null;
            }

            // This runs after the derived class returns, so any display names it set on the
            // parameters are replaced by the request's.
            providerParams.CustomDisplayNames = createParams.Request.DataProvider.CustomDisplayNames;

            // ProviderCreator is a required init property, so it is always assigned when the
            // factory is created; it turns the prepared parameters into the concrete provider.
            return this.ProviderCreator(providerParams);
        }

        /// <summary>
        /// Gets a factory for list view data providers.
        /// </summary>
        public required Func<TCreateParams, TProvider> ProviderCreator { get; init; }

        protected abstract Task<TCreateParams> GetCreateProviderParams(CreateDataSourceRequest request,
            IListViewColumnAdapterProvider columnProvider);

        protected ListViewDataProviderFactoryContext Context => this.context;

        /// <summary>
        /// Each adapter adds what it needs to one shared builder, tagged with the reason. A column
        /// that is both visible and the sort key is asked twice, once per purpose. Throws when
        /// request or columnProvider is null.
        /// </summary>
        protected static ListViewItemFetchInfo BuildFetchInfo(CreateDataSourceRequest request,
            IListViewColumnAdapterProvider columnProvider)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            ExceptionHelper.ThrowIfNull(columnProvider, nameof(columnProvider));

            var fetchInfoBuilder = new ListViewItemFetchInfoBuilder();

            foreach (var columnId in request.Columns.VisibleColumns)
            {
                var adapter = columnProvider.GetAdapter(columnId);
                adapter.AddRequiredFetchInfo(fetchInfoBuilder, AddRequiredFetchInfoPurpose.PrefetchVisibleColumns);
            }

            if (request.Columns.SortBy != null)
            {
                var adapter = columnProvider.GetAdapter(request.Columns.SortBy.Column);
                adapter.AddRequiredFetchInfo(fetchInfoBuilder, AddRequiredFetchInfoPurpose.PrefetchSortBy);
            }

            if (request.Columns.GroupBy != null)
            {
                var adapter = columnProvider.GetAdapter(request.Columns.GroupBy);
                adapter.AddRequiredFetchInfo(fetchInfoBuilder, AddRequiredFetchInfoPurpose.PrefetchGroupBy);
            }

            if (request.Filter != null)
            {
                var filterParams = ListViewFilterParams.FromDto(request.Filter);
                // Item-level filters need whole items, so SetFetchItems is requested as soon as at
                // least one exists. Column filters only add their own column's data below.
                if (filterParams.ItemFilters.Length > 0)
                {
                    fetchInfoBuilder.SetFetchItems();
                }

                foreach (var columnFilter in filterParams.ColumnFilters)
                {
                    var adapter = columnProvider.GetAdapter(columnFilter.Column);
                    adapter.AddRequiredFetchInfo(fetchInfoBuilder, AddRequiredFetchInfoPurpose.PrefetchFilter);
                }
            }

            return fetchInfoBuilder.GetResult();
        }

        /// <summary>
        /// With a null fetchInfo the factory receives a null attribute array; otherwise it receives
        /// the names from DataFieldNames.
        /// </summary>
        protected CreateDirectoryObjectDtoParameters GetCreateDirectoryObjectParameters(ListViewItemFetchInfo fetchInfo)
        {
            string[] attributes = null;
            if (fetchInfo != null)
            {
                attributes = fetchInfo.DataFieldNames.ToArray();
            }
            return Context.CreateObjectParamsFactory(attributes, false);
        }
    }
}
