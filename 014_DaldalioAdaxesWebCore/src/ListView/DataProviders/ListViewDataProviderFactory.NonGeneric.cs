/*
 * Base for factories that build list view data providers. BuildFetchInfo asks each relevant
 * column's adapter to add what must be fetched for visible columns, the sort column, the group
 * column and filters. GetCreateDirectoryObjectParameters turns the resulting data field names into
 * directory object parameters through the delegate passed to the constructor.
 */
using System;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
	public abstract class ListViewDataProviderFactory : IListViewDataProviderFactory
	{
		private readonly CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory;

		protected ListViewDataProviderFactory(
			CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParamsFactory)
		{
			if ((object)createDirectoryObjectParamsFactory == null)
				throw new ArgumentNullException("createDirectoryObjectParamsFactory");

			this.createDirectoryObjectParamsFactory = createDirectoryObjectParamsFactory;
		}

		public abstract System.Threading.Tasks.Task<IListViewDataProvider> CreateAsync(
			CreateListViewDataProviderInfo createInfo);

		protected static ListViewItemFetchInfo BuildFetchInfo(
			CreateListViewDataProviderInfo createInfo)
		{
			if ((object)createInfo == null)
				throw new ArgumentNullException("createInfo");

			var fetchInfoBuilder = new ListViewItemFetchInfoBuilder();
			// Each adapter call carries a purpose tag, so a column that is both visible and sorted
			// is asked twice, once per purpose.
			foreach (var column in createInfo.Columns.VisibleColumns)
			{
				createInfo.ColumnAdapterProvider
					.GetAdapter(column)
					.AddRequiredFetchInfo(
						fetchInfoBuilder,
						AddRequiredFetchInfoPurpose.PrefetchVisibleColumns);
			}

			if ((object)createInfo.Columns.SortBy != null)
			{
				createInfo.ColumnAdapterProvider
					.GetAdapter(createInfo.Columns.SortBy.Column)
					.AddRequiredFetchInfo(
						fetchInfoBuilder,
						AddRequiredFetchInfoPurpose.PrefetchSortBy);
			}

			if ((object)createInfo.Columns.GroupBy != null)
			{
				createInfo.ColumnAdapterProvider
					.GetAdapter(createInfo.Columns.GroupBy.Column)
					.AddRequiredFetchInfo(
						fetchInfoBuilder,
						AddRequiredFetchInfoPurpose.PrefetchGroupBy);
			}

			if (createInfo.Filter != null)
			{
				// Any item filter switches the builder to fetching items, separately from the
				// per-column filter needs added below.
				if (createInfo.Filter.ItemFilter != null)
					fetchInfoBuilder.SetFetchItems();

				foreach (var columnFilter in createInfo.Filter.ColumnFilters)
				{
					createInfo.ColumnAdapterProvider
						.GetAdapter(columnFilter.Column)
						.AddRequiredFetchInfo(
							fetchInfoBuilder,
							AddRequiredFetchInfoPurpose.PrefetchFilter);
				}
			}

			return fetchInfoBuilder.GetResult();
		}

		protected CreateDirectoryObjectDtoParameters GetCreateDirectoryObjectParameters(
			ListViewItemFetchInfo fetchInfo)
		{
			// A null fetch info passes null attribute names to the delegate; thumbnails are never
			// requested here.
			string[] attributeNames = null;
			if (fetchInfo != null)
				attributeNames = System.Linq.Enumerable.ToArray(fetchInfo.DataFieldNames);
			return createDirectoryObjectParamsFactory(attributeNames, Directory.FetchDirectoryObjectThumbnailMode.None);
		}
	}
}
