using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Common.Core.ListView.Export;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders
{
    /// <summary>
    /// Represents a specific data source for ListView.
    /// E.g if listview is showing a directory search result list then
    /// list view data provider must be responsible for getting results from AD search indeed.
    /// </summary>
    public interface IListViewDataProvider : IDisposable
    {
        /// <summary>
        /// The actual count of items.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Allow data provider to deliver item ids in a asynchronous manner.
        /// Returns 0 If it has no more ids (all ids have been delivered)
        /// </summary>
        int[] GetNextIDs(int pageSize);

        /// <summary>
        /// Makes it possible to get item ids from the begining again.
        /// </summary>
        void Reset();

        /// <summary>
        /// Items and property values are looked up by the ids handed out through GetNextIDs.
        /// </summary>
        ListItem[] GetItems(int[] itemIds);

        ListItemValues[] GetPropertyValues(
            int[] itemIds, string[] propertyNames);

        /// <summary>
        /// Ids beyond the regular paged result.
        /// </summary>
        IList<int> GetExtraItemIds();

        ListItemTypeInfo[] GetItemTypes(int[] itemIds);
        
        /// <summary>
        /// Fills in extra data for one item type that GetItemTypes does not include.
        /// </summary>
        void LoadItemTypeAdditionalData(ListItemTypeInfo itemType, int[] itemIds);

        void RemoveItems(int[] itemIds);

        /// <summary>
        /// Cached values of these items are dropped so they are read again.
        /// </summary>
        void ResetColumnValues(int[] itemIds);

        Task<OperationResult> ExportItemsAsync(
            ListViewExportParams parameters, CancellationToken cancellationToken);

        /// <summary>
        /// Обновить провайдер по переданным в ListView параметрам.
        /// </summary>
        void Update(IDictionary<string, object> updateParams);

        /// <summary>
        /// Keeps the provider's server-side resources alive between requests.
        /// </summary>
        void Ping();
    }


    /// <summary>
    /// Allows to get total count estimates even if actual count is not known yet.
    /// Providers that support this interface need to impement it 
    /// in order to be used in scenarios of lazy loading.
    /// </summary>
    public interface IListViewTotalCountAware
    {
        /// <summary>
        /// Returns an estimate that may still change while the items load.
        /// </summary>
        int GetTotalCount();
    }

    /// <summary>
    /// The numbers are explicit so they stay stable when stored or sent to clients.
    /// </summary>
    public enum ListViewDataProviderType
    {
        DirectorySearch = 0,
        Report = 1,
        Favorites = 2,
        ScheduledReports = 3,
        GroupMembers = 4,
        ParentGroups = 5,
        ApprovalRequests = 6,
        ApprovalRequestApprovers = 7
    }
}
