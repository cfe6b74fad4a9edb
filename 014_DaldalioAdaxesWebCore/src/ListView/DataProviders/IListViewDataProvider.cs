/*
 * Disposable source of list view data keyed by integer item IDs. It pages or lists IDs, fetches
 * items, property values and types for given IDs, loads extra type data, builds summaries, marks
 * items as removed, resets cached property values, reports changes and builds export parameters
 * for given IDs.
 */
using System;

using Daldalio.Adaxes.Models.Common;

using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Dto;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
	public interface IListViewDataProvider : IDisposable
	{
		int Count { get; }

		/// <summary>
		/// These paging members mirror the signatures of IListItemIterator.GetNextIDs and Reset.
		/// </summary>
		int[] GetNextIDs(int pageSize);

		int[] GetAllIDs(bool throwIfGenerationNotComplete);

		void Reset();

		ListItem[] GetItems(int[] itemIds, GetListItemsOptions options);

		IListItemValues[] GetPropertyValues(int[] itemIds, string[] propertyNames);

		ListItemTypeInfo[] GetItemTypes(int[] itemIds);

		object GetItemsSummaryExtraData(int[] itemIds);

		void LoadItemTypeAdditionalData(ListItemTypeInfo itemType, int[] itemIds);

		ListViewSummaryDto GetSummary();

		void MarkItemsAsRemoved(int[] itemIds);

		void ResetPropertyValues(int[] itemIds, bool resetItemEntities, string[] propertyNames);

		/// <summary>
		/// The two flags say whether modified and deleted items are checked, for the IDs passed in.
		/// </summary>
		ListItemsChanges GetChanges(bool checkModified, bool checkDeleted, int[] itemIds);

		void ReloadChangesTracker();

		ListViewExportOperationParams CreateExportOperationParams(int[] ids, string title, ColumnsDto columns, DocumentDto document);

		void Ping();
	}
}
