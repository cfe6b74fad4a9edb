/*
 * Keeps the selected item ids of one list view under a lock on the instance, with a cached common
 * entity type and subtype that is null when unknown or mixed. Select reserves a new update number,
 * resolves its criteria outside the lock (possibly loading items in batches) and applies the
 * result only if no other change bumped the number meanwhile. GetStatus snapshots the ids under
 * the lock and queries the data provider outside it. It writes a single found type back to the
 * cache only if the selection is unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.Selection
{
	[ServiceRegistration(typeof(IListViewSelection))]
	internal class ListViewSelection : IListViewSelection
	{
		/// <summary>
		/// With more selected ids than this and no cached common type, GetStatus takes item types
		/// from only the first 10000 ids in set order. For 25000 selected ids the types reflect
		/// 10000 of them, while SelectedItemCount still reports 25000.
		/// </summary>
		private const int MaxSelectionCountForPreciseStatus = 10000;

		private readonly IListViewDataProvider dataProvider;
		/// <summary>
		/// Incremented by Select, Unselect, Clear and Remove. A long-running operation compares it
		/// with the value it reserved to learn whether it was superseded.
		/// </summary>
		private int usn;
		private readonly HashSet<int> selectedItemIds;
		/// <summary>
		/// Set only while every selected item is known to share one entity type, with
		/// commonEntitySubtype compared alongside it. Null makes GetStatus ask the data provider.
		/// </summary>
		private ListItemEntityType? commonEntityType;
		private object commonEntitySubtype;

		public ListViewSelection(IListViewDataProvider dataProvider)
		{
			if (dataProvider == null)
			{
				throw new ArgumentNullException("dataProvider");
			}

			this.dataProvider = dataProvider;
			this.selectedItemIds = new HashSet<int>();
		}

		public int Usn
		{
			get
			{
				lock (this)
				{
					return this.usn;
				}
			}
		}

		public ListViewSelectionStatus GetStatus(IListViewRowContainer rowContainer)
		{
			int? totalItemCount = null;

            if (this.dataProvider is IListViewTotalCountAware aware)
			{
				totalItemCount = aware.GetTotalCount();
			}

			int rowCount = rowContainer.Count;

			int[] selectedIds;
			ListItemTypeInfo commonInfo = null;

			lock (this)
			{
				// An empty selection returns early with no item types or extra data.
				if (this.selectedItemIds.Count == 0)
				{
					return new ListViewSelectionStatus
					{
						SelectedItemCount = 0, AllSelected = false, TotalItemCount = totalItemCount
					};
				}

				if (this.commonEntityType.HasValue)
				{
					commonInfo = new ListItemTypeInfo(
						this.selectedItemIds.Count, this.commonEntityType.Value, this.commonEntitySubtype);
				}

				selectedIds = this.selectedItemIds.ToArray();
			}

			// With a cached common type, the provider only enriches the prebuilt type info and
			// GetItemTypes is skipped. AllSelected compares against the row count read before
			// locking, so 50 selected out of 50 rows gives true.
			if (commonInfo != null)
			{
				this.dataProvider.LoadItemTypeAdditionalData(commonInfo, selectedIds);

				return new ListViewSelectionStatus
				{
					SelectedItemCount = selectedIds.Length,
					ItemTypes = new[] { commonInfo },
					AllSelected = selectedIds.Length == rowCount,
					TotalItemCount = totalItemCount,
					ExtraData = this.dataProvider.GetItemsSummaryExtraData(selectedIds)
				};
			}

			var itemTypes = this.dataProvider.GetItemTypes(selectedIds);
			if (selectedIds.Length > MaxSelectionCountForPreciseStatus)
			{
				var ids = new int[MaxSelectionCountForPreciseStatus];
				Array.Copy(selectedIds, ids,
					MaxSelectionCountForPreciseStatus);
				itemTypes = this.dataProvider.GetItemTypes(ids);

				return new ListViewSelectionStatus
				{
					SelectedItemCount = selectedIds.Length,
					ItemTypes = itemTypes,
					AllSelected = selectedIds.Length == rowCount,
					TotalItemCount = totalItemCount,
					ExtraData = this.dataProvider.GetItemsSummaryExtraData(selectedIds)
				};
			}

			itemTypes = this.dataProvider.GetItemTypes(selectedIds);

			// The single type is cached only if the selection still equals the snapshot, because
			// another thread may have changed it while the provider was queried outside the lock.
			if (itemTypes.Length == 1)
			{
				lock (this)
				{
					if (this.selectedItemIds.SetEquals(selectedIds))
					{
						this.commonEntityType = itemTypes[0].EntityType;
						this.commonEntitySubtype = itemTypes[0].EntitySubtype;
					}
				}
			}

			return new ListViewSelectionStatus
			{
				SelectedItemCount = selectedIds.Length,
				ItemTypes = itemTypes,
				AllSelected = selectedIds.Length == rowCount,
				TotalItemCount = totalItemCount,
				ExtraData = this.dataProvider.GetItemsSummaryExtraData(selectedIds)
			};
		}

		public int[] GetAll()
		{
			lock (this)
			{
				return this.selectedItemIds.ToArray();
			}
		}

		public bool IsEmpty()
		{
			lock (this)
			{
				return this.selectedItemIds.Count == 0;
			}
		}

		public bool Contains(int itemId)
		{
			lock (this)
			{
                return this.selectedItemIds.Contains(itemId);
			}
		}

		/// <summary>
		/// Duplicates in itemIds are counted each time, so [3, 3] with 3 selected gives 2.
		/// </summary>
		public int ContainsCount(int[] itemIds)
		{
			lock (this)
			{
				int count = 0;
                foreach (int id in itemIds)
				{
                    if (this.selectedItemIds.Contains(id))
						count++;
				}
				return count;
			}
		}

		public ListViewSelectItemResult Select(
			ListViewSelectItemCriteria criteria, bool unselectOther, IListViewRowContainer rowContainer)
		{
			ExceptionHelper.ThrowIfNull(criteria, "criteria");
			ExceptionHelper.ThrowIfNull(rowContainer, "rowContainer");

			int newUsn;
			// Reserving the number before the slow resolution lets a later Select, Unselect, Clear
			// or Remove invalidate this call.
			lock (this)
			{
				newUsn = ++this.usn;
			}

			NewSelectionInfo newSelection = GetNewSelectionInfo(criteria, rowContainer, newUsn);

			lock (this)
			{
				// A superseded call applies nothing and returns Expired. An empty result against
				// an incomplete container returns NotReady before unselectOther can clear
				// anything.
				if (this.usn != newUsn)
				{
					return ListViewSelectItemResult.Expired;
				}
                else if (newSelection == null || newSelection.ItemIds.Count == 0)
				{
					if (!rowContainer.IsComplete)
					{
						return ListViewSelectItemResult.NotReady;
					}
				}

				// An empty result reaches this point only when the container is complete, so
				// selecting nothing with unselectOther still clears the selection.
				if (unselectOther)
				{
					this.selectedItemIds.Clear();
					this.commonEntityType = null;
					this.commonEntitySubtype = null;
				}

				if (newSelection != null && newSelection.ItemIds.Count > 0)
				{
					// An empty selection adopts the new type. Otherwise the cache is dropped if
					// either side lacks a type, the types differ, or a known subtype differs from
					// the new one. Criteria other than ItemFilter supply no type, so adding their
					// items to a non-empty selection always drops the cache.
					if (this.selectedItemIds.Count == 0)
					{
						this.commonEntityType = newSelection.CommonEntityType;
						this.commonEntitySubtype = newSelection.CommonEntitySubtype;
					}
					else if (!this.commonEntityType.HasValue
						|| !newSelection.CommonEntityType.HasValue
						|| this.commonEntityType.Value != newSelection.CommonEntityType.Value)
					{
						this.commonEntityType = null;
						this.commonEntitySubtype = null;
					}
					else if (this.commonEntitySubtype != null
						&& (newSelection.CommonEntitySubtype == null
							|| !this.commonEntitySubtype.Equals(newSelection.CommonEntitySubtype)))
					{
						this.commonEntityType = null;
						this.commonEntitySubtype = null;
					}

					this.selectedItemIds.UnionWith(newSelection.ItemIds);
				}

				return ListViewSelectItemResult.Success;
			}
		}

		public void Replace(IList<int> ids)
		{
			ExceptionHelper.ThrowIfNull(ids, "ids");

			lock (this)
			{
				this.selectedItemIds.Clear();
				this.selectedItemIds.UnionWith(ids);
				this.commonEntityType = null;
				this.commonEntitySubtype = null;
			}
		}

		public void Unselect(ListViewAnchor[] items, IListViewRowContainer rowContainer)
		{
			ExceptionHelper.ThrowIfNull(rowContainer, "rowContainer");

			int newUsn;
			lock (this)
			{
				newUsn = ++this.usn;
			}

			var unselectItemIds = new HashSet<int>();

			// Each anchor is passed as both start and end, so the container resolves it on its own
			// to the item ids it covers.
			foreach (ListViewAnchor groupOrItemAnchor in items)
			{
				unselectItemIds
					.UnionWith(rowContainer.GetAllItemIds(groupOrItemAnchor, groupOrItemAnchor));
			}

			// The number is already bumped here, so even an Unselect that removes nothing expires
			// a concurrent Select.
			if (unselectItemIds.Count == 0)
			{
				return;
			}

			lock (this)
			{
				if (this.usn != newUsn)
				{
					return;
				}

				this.selectedItemIds.ExceptWith(unselectItemIds);

				// Removing items cannot mix the remaining types, so the cache is reset only when
				// the selection becomes empty.
				if (this.selectedItemIds.Count == 0)
				{
					this.commonEntityType = null;
					this.commonEntitySubtype = null;
				}
			}
		}

		public void Clear()
		{
			lock (this)
			{
				this.usn++;
				this.selectedItemIds.Clear();
				this.commonEntityType = null;
				this.commonEntitySubtype = null;
			}
		}

		public void Remove(int[] itemIds)
		{
			lock (this)
			{
				this.usn++;
				this.selectedItemIds.ExceptWith(itemIds);

				if (this.selectedItemIds.Count == 0)
				{
					this.commonEntityType = null;
					this.commonEntitySubtype = null;
				}
			}
		}

		private NewSelectionInfo GetNewSelectionInfo(
			ListViewSelectItemCriteria criteria, IListViewRowContainer rowContainer, int newUsn)
		{
			// An empty container yields an empty result for every criteria type, which Select
			// treats as NotReady while the container is incomplete.
			if (rowContainer.Count == 0)
			{
				return new NewSelectionInfo(Array.Empty<int>());
			}

			switch (criteria.CriteriaType)
			{
				case ListViewSelectItemCriteriaType.Everything:
					if (!rowContainer.IsComplete)
					{
						return new NewSelectionInfo(Array.Empty<int>());
					}

					return new NewSelectionInfo(rowContainer.GetAllItemIds());

				case ListViewSelectItemCriteriaType.SpecificItem:
					var sic = (SpecificItemsListViewSelectItemCriteria)criteria;
					var sids = new List<int>(sic.Items.Length);

					foreach (ListViewAnchor anchor in sic.Items)
					{
						switch (anchor.AnchorType)
						{
							// Group anchors add nothing, and index anchors add only an existing
							// non-group row. Item-id anchors are added without consulting the
							// container.
							case ListViewAnchorType.GroupId:
								break;

							case ListViewAnchorType.Index:
								var indexAnchor = (IndexListViewAnchor)anchor;
								var row = rowContainer.GetRowByIndex(indexAnchor.Index);
								if (row == null)
								{
									break;
								}

								if (row.Value.IsGroup)
								{
									break;
								}

								sids.Add(row.Value.Id);
								break;

							case ListViewAnchorType.ItemId:
								var idAnchor = (ItemIdListViewAnchor)anchor;
								sids.Add(idAnchor.ItemId);
								break;
						}
					}

					return new NewSelectionInfo(sids);

				case ListViewSelectItemCriteriaType.Range:
					var rc = (RangeListViewSelectItemCriteria)criteria;
					return new NewSelectionInfo(
						rowContainer.GetAllItemIds(rc.StartAnchor, rc.EndAnchor));

				case ListViewSelectItemCriteriaType.FirstItem:
					int? id = rowContainer.GetFirstFilteredItemId();
					if (!id.HasValue)
					{
						return new NewSelectionInfo(Array.Empty<int>());
					}

					return new NewSelectionInfo([id.Value]);

				case ListViewSelectItemCriteriaType.ItemFilter:
					if (!rowContainer.IsComplete)
					{
						return new NewSelectionInfo(Array.Empty<int>());
					}

					var fc = (ItemFilterListViewSelectItemCriteria)criteria;
					// The cast makes overload resolution pick the ItemFilter-specific method below
					// instead of recursing into this one.
					return GetNewSelectionInfo(fc, rowContainer, newUsn);
				default:
					throw new ArgumentOutOfRangeException(nameof(criteria));
			}
		}

		/// <summary>
		/// Loads every row's item from the data provider in batches and keeps those the criteria's
		/// filter accepts. It also tracks whether all kept items share one entity type and subtype,
		/// and returns null if the update number moves during loading.
		/// </summary>
		private NewSelectionInfo GetNewSelectionInfo(
			ItemFilterListViewSelectItemCriteria criteria, IListViewRowContainer rowContainer, int newUsn)
		{
			IList<int> rowIds = rowContainer.GetAllItemIds();
			var resultingItemIds = new List<int>();
			var firstProcessed = false;
			ListItemEntityType? commonEntityType = null;
			object commonEntitySubtype = null;

			var filter = criteria.ItemFilter.ToFilter();

			const int batchSize = 2000;
			int[] batchIds = null;
			int start = 0;

			while (start < rowIds.Count)
			{
				// The buffer is reallocated only when the batch size changes, so 4500 ids run as
				// 2000, 2000 and then a new 500-element array.
				int count = Math.Min(batchSize, rowIds.Count - start);
				if (batchIds == null || count != batchIds.Length)
				{
					batchIds = new int[count];
				}
				for (int i = 0; i < count; i++)
				{
					batchIds[i] = rowIds[start + i];
				}
				start += count;

				ListItem[] items = this.dataProvider.GetItems(batchIds, GetListItemsOptions.None);
				// Checked after each provider call, so a superseded selection stops loading
				// further batches. The null result makes Select return Expired.
				lock (this)
				{
					if (this.usn != newUsn)
					{
						return null;
					}
				}

				for (int i = 0; i < count; i++)
				{
					var item = items[i];
					if (!filter.DoesItemMeet(item))
					{
						continue;
					}

					resultingItemIds.Add(item.Id);

					// The first accepted item seeds the common type. Any later mismatch in type or
					// subtype clears both, and the HasValue check keeps them null from then on.
					// Static Equals treats two null subtypes as equal.
					if (!firstProcessed)
					{
						firstProcessed = true;
						commonEntityType = item.EntityType;
						commonEntitySubtype = GetEntitySubtype(item);
					}
					else if (commonEntityType.HasValue)
					{
						if (commonEntityType.Value != item.EntityType)
						{
							commonEntityType = null;
							commonEntitySubtype = null;
						}
						else if (!Equals(GetEntitySubtype(item), commonEntitySubtype))
						{
							commonEntityType = null;
							commonEntitySubtype = null;
						}
					}
				}
			}

			return new NewSelectionInfo(resultingItemIds, commonEntityType, commonEntitySubtype);
		}

		private static object GetEntitySubtype(ListItem listItem)
		{
			// Non-directory items and deleted directory objects have no subtype and give null.
			// Otherwise the subtype combines the object type code, object type and directory type.
			if (listItem.EntityType != ListItemEntityType.DirectoryObject)
			{
				return null;
			}

			var dto = (DirectoryObjectDto)listItem.Entity;
			if (dto.DeletedObjectInfo != null)
			{
				return null;
			}

			return new DirectoryObjectEntitySubtype(dto.ObjectTypeCode, dto.ObjectType, (global::Daldalio.Adaxes.Directory.DirectoryTypes)dto.DirectoryType);
		}

		private class NewSelectionInfo
		{
			private readonly IList<int> itemIds;
			private readonly ListItemEntityType? commonEntityType;
			private readonly object commonEntitySubtype;

			public NewSelectionInfo(
				IList<int> itemIds, ListItemEntityType? commonEntityType, object commonEntitySubtype)
			{
				this.itemIds = itemIds;
				this.commonEntityType = commonEntityType;
				this.commonEntitySubtype = commonEntitySubtype;
			}

            /// <summary>
            /// Used by every criteria except ItemFilter, and leaves the common type and subtype
            /// null, meaning unknown.
            /// </summary>
            public NewSelectionInfo(IList<int> itemIds)
            {
                this.itemIds = itemIds;
			}

			public IList<int> ItemIds => itemIds;

			public ListItemEntityType? CommonEntityType => commonEntityType;

			public object CommonEntitySubtype => commonEntitySubtype;
		}
	}
}
