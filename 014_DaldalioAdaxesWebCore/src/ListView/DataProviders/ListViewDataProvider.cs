using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Export;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Dto;
using Daldalio.Adaxes.Web.Core.ListView.Dto;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders {

	/// <summary>
	/// Represents a set of list view items with some operations like sorting. Sorting a list view data provider
	/// means only changing item ordering without rearranging their property values. Property values can be accessed through
	/// provider's <see cref="ListItems" /> object.
	/// </summary>
	public abstract class ListViewDataProvider<TCreateParams, TContext> : IListViewDataProvider, IDisposable
		where TCreateParams : ListViewDataProviderCreateParams
		where TContext : ListViewDataProviderContext
	{

		/// <summary>
		/// Represents the number of items above 
		/// which additional data for item types won't be loaded, to avoid performance degradation.
		/// </summary>
		protected const int LoadAdditionalDataCountLimit = 20;

		private readonly TContext context;
		private readonly Dictionary<Guid, string> customDisplayNames;
		private IListItems listItems;
		private IListItemChanges listItemChanges;
		private HashSet<int> removedItems;


		/// <summary>
		/// Constructs a provider, based on specified creation parameters.
		/// </summary>
		/// <param name="parameters">Parameters to create a list provider with sorting and filtering.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="parameters" /> is null.</exception>
		protected ListViewDataProvider(TCreateParams parameters, TContext context)
		{
			ExceptionHelper.ThrowIfNull(parameters, nameof(parameters));
			ExceptionHelper.ThrowIfNull(context, nameof(context));

			if (!parameters.CustomDisplayNames.IsNullOrEmpty())
			{
				customDisplayNames = new Dictionary<Guid, string>(parameters.CustomDisplayNames.Length);
				foreach (var item in parameters.CustomDisplayNames)
				{
					// Order of elements within a single collection is not supported and the last item wins.
					customDisplayNames[item.ObjectGuid] = item.DisplayName;
				}
			}

			// The ListItems setter also starts change tracking, so the tracker exists from
			// construction onward; context is stored afterwards and is not read by that setter.
			ListItems = parameters.GetListItems(context);
			this.context = context;
		}


		/// <summary>
		/// A way to clean up resources used by this provider.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			/* This is to prevent bugs in inherited classes (if any) with not-called destructor. */
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Count of actual items in this provider as known at the moment. Not-sorted or not-displayed items are
		/// always counted.
		/// </summary>
		public int Count
		{
			get
			{
				int count = ListItems.GetCount(false);
				if (removedItems != null)
				{
					// Assumes every removed ID is still counted by ListItems; removed IDs are
					// deduplicated by the set, so each is subtracted once.
					count -= removedItems.Count;
				}

				return count;
			}
		}


		/// <summary>
		/// Gets identifiers of list items with respect to current sorting rules and starting from the most recently got one.
		/// </summary>
		/// <param name="pageSize">Count of items to retrieve, should be greater than zero.</param>
		/// <returns>
		/// Identifiers of actual items. Can be less than <paramref name="pageSize" /> if there are no additional items.
		/// </returns>
		public virtual int[] GetNextIDs(int pageSize)
		{
			try
			{
				int[] ids = ListItems.GetNextIDs(pageSize);
				if (ids == null || removedItems == null)
				{
					return ids;
				}
				else
				{
					// Removal filtering is applied per page, so a page can hold fewer than
					// pageSize IDs even when more items follow.
					return FilterRemovedItems(ids, removedItems);
				}
			}
			catch (ListItemsGenerationAbortedException)
			{
				return null;
			}
		}

		/// <summary>
		/// Gets identifiers of all list items within a provider with respect to current settings.
		/// </summary>
		/// <param name="throwIfGenerationNotComplete">Whether to throw <see cref="InvalidOperationException" /> if the sorting was not performed for all the items.</param>
		/// <returns>List item identifiers in ascending order or <see langword="null" /> depending on situation.</returns>
		public int[] GetAllIDs(bool throwIfGenerationNotComplete)
		{
			int[] ids = ListItems.GetAllItemIDs(throwIfGenerationNotComplete);
			if (removedItems == null)
			{
				return ids;
			}
			else
			{
				return FilterRemovedItems(ids, removedItems);
			}
		}

		/// <summary>
		/// Resets the provider so that it will be regenerated on next call to any GetXXX method.
		/// </summary>
		public void Reset()
		{
			ListItems.Reset();
		}


		/// <summary>
		/// Gets values of given columns corresponding to items with given IDs.
		/// At the moment, ADSI property names are used as column values.
		/// </summary>
		/// <seealso cref="ListItems.GetColumnValues" />
		public virtual Adaxes.Web.Core.ListItems.ListItem[] GetItems(int[] itemIds, GetListItemsOptions options)
		{
			if (itemIds == null)
			{
				throw new ArgumentNullException(nameof(itemIds));
			}

			var result = ListItems.GetItems(itemIds, options);
			SetCustomDisplayNames(result);

			return result;
		}

		private void SetCustomDisplayNames(Adaxes.Web.Core.ListItems.ListItem[] result)
		{
			if (customDisplayNames.IsNullOrEmpty())
			{
				return;
			}

			foreach (var item in result)
			{
				if (item.EntityType == Adaxes.Web.Core.ListItems.ListItemEntityType.DirectoryObject)
				{
					if (item.Entity is DirectoryObjectDto o
						&& customDisplayNames.TryGetValue(o.Guid, out string displayName))
					{
						o.DisplayName = displayName;
					}
				}
			}
		}

		/// <summary>
		/// Gets values of given directory object properties corresponding to items with given IDs. If a specific item does
		/// not represent a directory object, value for this item is not defined. Actual values are stored and rendered as
		/// they were presented in ADSI as is (<see langword="byte" />, or <see langword="bool" />, or
		/// <see langword="DateTime" />, etc.). If a specific property is not set in ADSI for a directory object, its value in
		/// return is <see langword="null" />.
		/// </summary>
		/// <param name="itemIds">
		/// List item identifiers. All of them must be valid, so one can assume that all of the returned list
		/// item values correspond to actual existing items.
		/// </param>
		/// <param name="propertyNames">ADSI directory object property names.</param>
		/// <returns>Collection of requested properties' values for given list items, or an empty collection if invoked abnormally. Never <see langword="null" />.</returns>
		public virtual IListItemValues[] GetPropertyValues(int[] itemIds, string[] propertyNames)
		{
			if (itemIds == null)
			{
				throw new ArgumentNullException(nameof(itemIds));
			}

			if (propertyNames == null)
			{
				throw new ArgumentNullException(nameof(propertyNames));
			}

			object[] columns = ConvertToColumns(propertyNames);
			return ListItems.GetColumnValues(itemIds, columns);
		}

		protected abstract object[] ConvertToColumns(string[] propertyNames);


		/// <summary>
		/// Retrieves basic and additional type information from the date source for items with given identifiers.
		/// Unlike <see cref="GetPropertyValues" /> which is also capable to retrieve item type info excluding additional data,
		/// this method might be considered as the primary way of obtaining basic item type information.
		/// </summary>
		/// <param name="itemIds">
		/// List item identifiers. All of them must be valid, so one can assume that all of the returned list
		/// item values correspond to actual existing items.
		/// </param>
		/// <returns>
		/// Collection with identical order and number of elements as copies of <paramref name="itemIds" />.
		/// Never <see langword="null" />.
		/// </returns>
		public virtual ListItemTypeInfo[] GetItemTypes(int[] itemIds)
		{
			ListItemTypeInfo[] types = ListItems.GetItemTypes(itemIds);
			LoadItemTypesAdditionalData(types, itemIds);

			return types;
		}

		/// <summary>
		/// Retrieves additional list items-related data, which is then can be passed to client-side classes 
		/// that take care of operations related to corresponding list items.
		/// </summary>
		/// <param name="itemIds">
		/// List item identifiers. All of them must be valid, so one can assume that each of the item
		/// corresponds to an actual list item existing in a list view provider or list items collection.
		/// </param>
		/// <returns>An object whose members are to be interpreted by the corresponding client-side class.</returns>
		/// <remarks>
		/// This method is for addressing the needs of server-side operations that are invoked with a known identifiers of the selected
		/// items and which need additional data for list items. Supporting or not supporting this method depends on the UI toolkit.
		/// </remarks>
		public virtual object GetItemsSummaryExtraData(int[] itemIds)
		{
			// Default returned value for a specific UI toolkit if it is not supported.
			return null;
		}

		/// <summary>
		/// Loads additional data obtained by <see cref="GetItemTypes" /> to reflect dynamic change,
		/// or fills its value if <see cref="GetItemTypes" /> didn't do that.
		/// </summary>
		/// <param name="itemType">Object to update data for that must have been obtained by <see cref="GetItemTypes" />.</param>
		/// <param name="itemIds">IDs of list items.</param>
		/// <remarks>Can be used to reload entire set of additional item type data on a specific event.</remarks>
		public virtual void LoadItemTypeAdditionalData(ListItemTypeInfo itemType, int[] itemIds)
		{
			if (itemType == null)
			{
				throw new ArgumentNullException(nameof(itemType));
			}

			if (itemIds == null)
			{
				throw new ArgumentNullException(nameof(itemIds));
			}

			ListItemTypeInfo[] types = { itemType };
			LoadItemTypesAdditionalData(types, itemIds);
		}

		/// <summary>
		/// Retrieves basic and additional list items-related data, which is then can be passed to client-side classes
		/// that take care of summarizing corresponding list items.
		/// </summary>
		public ListViewSummaryDto GetSummary()
		{
			// Summary requires complete generation because Count and the ID set would otherwise be
			// partial.
			if (!ListItems.Completed)
			{
				throw new InvalidOperationException();
			}

			// When nothing was removed, ids stays null, so GetItemTypes covers the whole list and
			// additional data is skipped; once items are removed, only the remaining IDs are used.
			int[] ids = removedItems == null ? null : GetAllIDs(false);
			return new ListViewSummaryDto()
			{
				TotalCount = Count,
				ItemTypes = GetItemTypes(ids),
				ExtraData = GetItemsSummaryExtraData(ids)
			};
		}

		/// <summary>
		/// Marks the specified items as deleted. Should not be used with huge number of items, otherwise
		/// there will be a performance degradation.
		/// </summary>
		/// <param name="itemIds">Identifiers of items to mark as deleted.</param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="itemIds" /> is null.</exception>
		/// <remarks>
		/// This method cannot be applied when items are already partially sorted. Also, it does not update currently stored item values
		/// depending on specified identifiers. To reload them, use <see cref="ListItems.ResetColumnValues(int[], bool, string[])" />.
		/// </remarks>
		public virtual void MarkItemsAsRemoved(int[] itemIds)
		{
			ExceptionHelper.ThrowIfNull(itemIds, nameof(itemIds));
			if (itemIds.Length == 0)
			{
				return;
			}

			if (removedItems == null)
			{
				removedItems = new HashSet<int>();
			}
			// UnionWith ignores duplicates, so marking the same ID twice has no extra effect on
			// Count.
			removedItems.UnionWith(itemIds);
		}

		/// <summary>
		/// Resets property values of the specified items. Operation is performed for previously requested properties only.
		/// </summary>
		/// <param name="itemIds">Identifiers of items to update. All of them must be valid.</param>
		/// <param name="resetItemEntities">
		/// <see langword="true" /> to reset entities of the specified items, so that
		/// they will be loaded (if requested) with new values.
		/// </param>
		/// <param name="propertyNames">
		/// ADSI names of properties to reset values by, or <see langword="null" /> to reset all previously requested properties.
		/// </param>
		/// <exception cref="ArgumentNullException">Thrown if <paramref name="itemIds" /> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if at least one of item identifiers is out of bounds.</exception>
		public void ResetPropertyValues(int[] itemIds, bool resetItemEntities, string[] propertyNames)
		{
			if (itemIds == null)
			{
				throw new ArgumentNullException(nameof(itemIds));
			}

			if (propertyNames == null)
			{
				throw new ArgumentNullException(nameof(propertyNames));
			}

			ListItems.ResetColumnValues(itemIds, resetItemEntities, propertyNames);
		}

		/// <summary>
		/// Gets the changes that were made to directory objects underlying in the list.
		/// </summary>
		/// <param name="checkModified">Whether to check for recently modified item in a directory.</param>
		/// <param name="checkDeleted">Whether to check for recently deleted item in a directory.</param>
		/// <param name="itemIds">Identifiers of list items to check for the changes in directory. All of them must be valid.</param>
		/// <returns></returns>
		/// <remarks>
		/// The method doesn't take into consideration changes that were made using MarkItemsAsRemoved as long as they happened in this session.
		/// To invoke <see cref="GetChanges" /> one has to preliminarily invoke <see cref="ReloadChangesTracker" />.
		/// </remarks>
		public ListItemsChanges GetChanges(bool checkModified, bool checkDeleted, int[] itemIds)
		{
			var result = new ListItemsChanges();

			// listItemChanges can be null if the list was created during this Server Session but not by this method.
			if (listItemChanges == null)
			{
				return result;
			}

			if (checkModified)
			{
				result.Modified = listItemChanges.GetModifiedItems(itemIds);
			}

			if (checkDeleted)
			{
				result.Deleted = listItemChanges.GetDeletedItems(itemIds);
			}

			return result;
		}

		/// <summary>
		/// Updates a state of the tracker.
		/// </summary>
		/// <remarks>
		/// This method must be called to (re)load the tracker in case the list was created during in this session.
		/// </remarks>
		public void ReloadChangesTracker()
		{
			listItemChanges = listItems.TrackChanges();
		}

		/// <summary>
		/// Creates an object of operation parameters to be passed to an export operation.
		/// Allows introducing some restrictions in terms of export behavior.
		/// </summary>
		/// <returns></returns>
		public virtual ListViewExportOperationParams CreateExportOperationParams(
			int[] ids,
			string title,
			ColumnsDto columns,
			DocumentDto document)
		{
			ExceptionHelper.ThrowIfNull(ids, nameof(ids));

			if (document is DocumentExtendedDto extendedDocument)
			{
				// Directory object content is stripped from extended export documents, whatever
				// the caller requested.
				extendedDocument.Content &= ~DocumentContent.DirectoryObjects;
			}

			// Creating a copy of items is necessary, so that the list provider can be used separately from the export operation, for example
			// to issue GetItems request while export operation is still performing.
			return new ListViewExportOperationParams
			{
				Items = ListItems.Copy(ids),
				Columns = columns,
				Document = document,
				Title = title
			};
		}

		public void Ping()
		{
			ListItems.Ping();
			// Only trackers that implement IListItemChanges2 support being pinged; others are left
			// as they are.
			if (listItemChanges is IListItemChanges2 changesTracker)
			{
				changesTracker.Ping();
			}
		}

		/// <summary>
		/// Returns list providers that the derived class is up to.
		/// </summary>
		/// <exception cref="InvalidOperationException">Thrown in case when <see langword="get" /> accessor is called before <see langword="set" /> accessor in provider's life cycle.</exception>
		protected IListItems ListItems
		{
			get
			{
				if (listItems == null)
				{
					throw new InvalidOperationException();
				}
				else
				{
					return listItems;
				}
			}
			set
			{
				listItems = value;
				listItemChanges = listItems.TrackChanges();
			}
		}

		public TContext Context => context;

		/// <summary>
		/// A way to clean up resources used by this provider.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (listItems != null)
			{
				try
				{
					// Abort failures are swallowed so disposal never throws.
					listItems.Abort();
				}
				catch (Exception)
				{
					/* Ignore any exception raised. */
				}
			}
		}

		/// <summary>
		/// Fills additional data of directory object item types, such as account states and Exchange recipient kinds.
		/// Nothing is loaded if no item identifiers are given or their number exceeds <see cref="LoadAdditionalDataCountLimit" />.
		/// </summary>
		private void LoadItemTypesAdditionalData(ListItemTypeInfo[] itemTypes, int[] itemIds)
		{
			if (itemTypes == null)
			{
				throw new ArgumentNullException(nameof(itemTypes));
			}

			// Null IDs (as GetSummary passes when nothing was removed) or more than
			// LoadAdditionalDataCountLimit IDs leave additional data untouched; for example 21 IDs
			// load nothing, 20 do.
			if (itemIds == null || itemIds.Length > LoadAdditionalDataCountLimit)
			{
				return;
			}

			var builders = new Dictionary<string, AdditionalDataBuilder>(StringComparer.OrdinalIgnoreCase);
			foreach (ListItemTypeInfo itemType in itemTypes)
			{
				if (itemType.EntityType != Adaxes.Web.Core.ListItems.ListItemEntityType.DirectoryObject || itemType.EntitySubtype == null)
				{
					continue;
				}

				// Only one builder per object type: a second type info with the same object type
				// keeps no builder and its AdditionalData is never reassigned.
				if (!(itemType.EntitySubtype is DirectoryObjectEntitySubtype subtype) || builders.ContainsKey(subtype.ObjectType))
				{
					continue;
				}

				AdditionalDataBuilder builder = CreateAdditionalDataBuilder(subtype.ObjectType, itemType);
				if (builder != null)
				{
					builders.Add(subtype.ObjectType, builder);
				}
			}

			if (builders.Count == 0)
			{
				return;
			}

			var propertyNames = new HashSet<string>();
			// objectClass is always requested because it routes each item's values to its builder.
			propertyNames.Add("objectClass");
			foreach (var builder in builders.Values)
			{
				builder.AddRequiredPropertyNames(propertyNames);
			}

			foreach (IListItemValues itemValues in GetPropertyValues(itemIds, propertyNames.ToArray()))
			{
				object[] objectClasses = itemValues.GetColumnValues("objectClass");
				if (objectClasses == null || objectClasses.Length == 0)
				{
					continue;
				}

				// The last objectClass value is taken as the most specific class and must match
				// the builder key, which is compared ignoring case; items whose class has no
				// builder are skipped.
				string objectClass = (string)objectClasses[objectClasses.Length - 1];
				if (builders.TryGetValue(objectClass, out AdditionalDataBuilder itemBuilder))
				{
					itemBuilder.ProcessItemValues(itemValues);
				}
			}

			// Results are written back only after all items are processed, so each type info
			// receives the union of flags across its items.
			foreach (var builder in builders.Values)
			{
				builder.AssignResult();
			}
		}

		private AdditionalDataBuilder CreateAdditionalDataBuilder(string objectType, ListItemTypeInfo itemType)
		{
			StringComparer comparer = StringComparer.OrdinalIgnoreCase;

			if (comparer.Equals(objectType, "user") || comparer.Equals(objectType, "inetOrgPerson"))
			{
				return new UserAdditionalDataBuilder(itemType, this);
			}

			if (comparer.Equals(objectType, "adm-RoomMailbox") || comparer.Equals(objectType, "adm-EquipmentMailbox"))
			{
				return new ResourceMailboxAdditionalDataBuilder(itemType, this);
			}

			if (comparer.Equals(objectType, "adm-LinkedMailbox"))
			{
				return new LinkedMailboxAdditionalDataBuilder(itemType, this);
			}

			if (comparer.Equals(objectType, "contact"))
			{
				return new ContactOrGroupAdditionalDataBuilder(itemType, this);
			}

			if (comparer.Equals(objectType, "computer"))
			{
				return new AccountAdditionalDataBuilder(itemType, this);
			}

			if (ObjectClassNames.ServiceAccountTypes.Contains(objectType))
			{
				return new AccountAdditionalDataBuilder(itemType, this);
			}

			if (comparer.Equals(objectType, "group"))
			{
				return new ContactOrGroupAdditionalDataBuilder(itemType, this);
			}

			return null;
		}

		/// <summary>
		/// Two passes: first count survivors to size the result exactly, then copy them in the
		/// original order.
		/// </summary>
		private static int[] FilterRemovedItems(int[] ids, HashSet<int> removedItems)
		{
			int remainingCount = 0;
			foreach (int id in ids)
			{
				if (!removedItems.Contains(id))
				{
					remainingCount++;
				}
			}

			// Returns a shared empty array when every ID was removed, and the input array itself
			// when none was, so callers must not mutate the result.
			if (remainingCount == 0)
			{
				return Array.Empty<int>();
			}

			if (remainingCount == ids.Length)
			{
				return ids;
			}

			int[] result = new int[remainingCount];
			int index = 0;
			foreach (int id in ids)
			{
				if (!removedItems.Contains(id))
				{
					result[index++] = id;
				}
			}

			return result;
		}

		private abstract class AdditionalDataBuilder
		{
			private readonly ListItemTypeInfo typeInfo;
			private readonly ListViewDataProvider<TCreateParams, TContext> owner;
			private DirectoryObjectListItemTypeInfoFlags additionalData;

			public abstract void AddRequiredPropertyNames(HashSet<string> container);
			public abstract void ProcessItemValues(IListItemValues itemValues);

			protected AdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider<TCreateParams, TContext> owner)
			{
				this.typeInfo = typeInfo;
				this.owner = owner;

				additionalData = DirectoryObjectListItemTypeInfoFlags.None;
				// Flags start from any earlier AdditionalData so a reload adds to existing state;
				// a value of another type is replaced with None.
				if (typeInfo.AdditionalData != null)
				{
					try
					{
						additionalData = (DirectoryObjectListItemTypeInfoFlags)this.typeInfo.AdditionalData;
					}
					catch (InvalidCastException)
					{
						// Incompatible format, overwrite.
					}
				}
			}

			protected DirectoryObjectListItemTypeInfoFlags AdditionalData
			{
				get
				{
					return additionalData;
				}

				set
				{
					additionalData = value;
				}
			}

			protected ListViewDataProvider<TCreateParams, TContext> Owner => owner;

			protected ListItemTypeInfo TypeInfo => typeInfo;

			public void AssignResult()
			{
				typeInfo.AdditionalData = additionalData;
			}

			protected ExchangeOrgTypes? GetDomainExchangeOrganizationType(IListItemValues itemValues)
			{
				// Any missing DN, domain name or managed domain yields null, and callers then set
				// no Exchange flags.
				string itemDN = (string)itemValues.GetColumnValue("dn");
				if (string.IsNullOrEmpty(itemDN))
				{
					return null;
				}

				string itemDomainName = Transform.ExtractDomainNameFromDN(new DN(itemDN));
				if (string.IsNullOrEmpty(itemDomainName))
				{
					return null;
				}

				var itemDomainInfo = owner.Context.ManagedDomainsUtils.GetDomain(itemDomainName);
				if (itemDomainInfo == null)
				{
					return null;
				}

				return itemDomainInfo.AvailableExchangeOrganizationTypes;
			}
		}

		private class AccountAdditionalDataBuilder : AdditionalDataBuilder
		{
			public AccountAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider<TCreateParams, TContext> owner)
				: base(typeInfo, owner)
			{ }

			public override void AddRequiredPropertyNames(HashSet<string> container)
			{
				container.Add("userAccountControl");
			}

			public override void ProcessItemValues(IListItemValues itemValues)
			{
				int? userAccountControl = (int?)itemValues.GetColumnValue("userAccountControl");

				if (userAccountControl != null)
				{
					// Bit 0x2 of userAccountControl marks a disabled account; for example 0x202
					// sets HasDisabledAccount, 0x200 sets HasEnabledAccount.
					if ((userAccountControl & 0x2) != 0)
					{
						AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasDisabledAccount;
					}
					else
					{
						AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasEnabledAccount;
					}
				}
				else
				{
					AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasDisabledAccount;
					AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasEnabledAccount;
				}

				AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasObjectCanBeAddedToGroup;
			}
		}

		private class UserAdditionalDataBuilder : AccountAdditionalDataBuilder
		{
			public UserAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider<TCreateParams, TContext> owner)
				: base(typeInfo, owner)
			{ }

			public override void AddRequiredPropertyNames(HashSet<string> container)
			{
				base.AddRequiredPropertyNames(container);

				container.Add("msDS-User-Account-Control-Computed");
				container.Add("adspath");

				// Exchange-specific
				container.Add("mailNickname");
				container.Add("msExchRecipientTypeDetails");
			}

			public override void ProcessItemValues(IListItemValues itemValues)
			{
				base.ProcessItemValues(itemValues);

				int? userAccountControlComputed = (int?)itemValues.GetColumnValue("msDS-User-Account-Control-Computed");
				// Bit 0x10 of the computed account control value marks a locked account.
				if (userAccountControlComputed != null && (userAccountControlComputed & 0x10) != 0)
				{
					AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasLockedAccount;
				}

				var domainExchOrgTypeValue = GetDomainExchangeOrganizationType(itemValues);
				if (domainExchOrgTypeValue != null)
				{
					// Exchange flags are decided per organization type, so a domain with several
					// types can set several recipient flags for one item.
					if (((ExchangeOrgTypes)domainExchOrgTypeValue & ExchangeOrgTypes.OnPremise) > 0)
					{
						// Without mailNickname the user is treated as not an Exchange recipient,
						// whatever the recipient type details hold.
						if (itemValues.GetColumnValue("mailNickname") != null)
						{
							var recipientType = (long?)itemValues.GetColumnValue("msExchRecipientTypeDetails");
							bool unrecognizedRecipientType = false;
							if (recipientType != null)
							{
								if (IsMailbox(recipientType.Value))
								{
									AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailbox;

									if (recipientType == 4L)
									{
										AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseSharedMailbox;
									}

									if (recipientType == 1L)
									{
										AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseUserMailbox;
									}
								}
								else if (IsMailEnabledUser(recipientType.Value))
								{
									AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailEnabledRecipient;
								}
								else if (IsRemoteMailbox(recipientType.Value))
								{
									AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
								}
								else
								{
									unrecognizedRecipientType = true;
								}
							}
							else
							{
								unrecognizedRecipientType = true;
							}

							if (unrecognizedRecipientType)
							{
								// Backward compatibility.
								AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailbox;
								AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailEnabledRecipient;
							}
						}
						else
						{
							AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasNotExchangeRecipient;
						}
					}

					if (((ExchangeOrgTypes)domainExchOrgTypeValue & ExchangeOrgTypes.Online) > 0)
					{
						AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
					}

					if (((ExchangeOrgTypes)domainExchOrgTypeValue & ExchangeOrgTypes.External) > 0)
					{
						AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeExternalRecipient;
					}
				}
			}

			private static bool IsMailbox(long recipientType)
			{
				return recipientType == 1L
					|| recipientType == 4L
					|| recipientType == 8L
					|| recipientType == 8388608L
					|| recipientType == 536870912L
					|| recipientType == 68719476736L
					|| recipientType == 137438953472L
					|| recipientType == 549755813888L
					|| recipientType == 1099511627776L
					|| recipientType == 2199023255552L
					|| recipientType == 4398046511104L;
			}

			private static bool IsMailEnabledUser(long recipientType)
			{
				return recipientType == 128L;
			}

			private static bool IsRemoteMailbox(long recipientType)
			{
				return recipientType == 2147483648L
					|| recipientType == 34359738368L
					|| recipientType == 274877906944L
					|| recipientType == 8796093022208L;
			}
		}

		private class ResourceMailboxAdditionalDataBuilder : AccountAdditionalDataBuilder
		{
			public ResourceMailboxAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider<TCreateParams, TContext> owner)
				: base(typeInfo, owner)
			{ }

			public override void AddRequiredPropertyNames(HashSet<string> container)
			{
				base.AddRequiredPropertyNames(container);

				container.Add("adspath");
				container.Add("msExchRecipientTypeDetails");
			}

			public override void ProcessItemValues(IListItemValues itemValues)
			{
				base.ProcessItemValues(itemValues);

				var domainExchOrgTypeValue = GetDomainExchangeOrganizationType(itemValues);
				if (domainExchOrgTypeValue == null)
				{
					return;
				}

				if ((domainExchOrgTypeValue.Value & ExchangeOrgTypes.OnPremise) != 0)
				{
					long? recipientTypeDetails = (long?)itemValues.GetColumnValue("msExchRecipientTypeDetails");
					// Without recipient type details no mailbox flag is set, though account flags
					// from the base class stay.
					if (recipientTypeDetails == null)
					{
						return;
					}

					// These two values mark the resource as an Exchange Online recipient; any
					// other value counts as an on-premises mailbox.
					if (recipientTypeDetails == 8589934592L
						|| recipientTypeDetails == 17179869184L)
					{
						AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
					}
					else
					{
						AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailbox;
					}
				}
			}
		}

		private class LinkedMailboxAdditionalDataBuilder : AccountAdditionalDataBuilder
		{
			public LinkedMailboxAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider<TCreateParams, TContext> owner)
				: base(typeInfo, owner)
			{ }

			public override void ProcessItemValues(IListItemValues itemValues)
			{
				base.ProcessItemValues(itemValues);
				// A linked mailbox is always flagged as an on-premises mailbox, without reading
				// any Exchange attribute.
				AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailbox;
			}
		}

		private class ContactOrGroupAdditionalDataBuilder : AdditionalDataBuilder
		{
			public ContactOrGroupAdditionalDataBuilder(ListItemTypeInfo typeInfo, ListViewDataProvider<TCreateParams, TContext> owner)
				: base(typeInfo, owner)
			{ }

			public override void AddRequiredPropertyNames(HashSet<string> container)
			{
				container.Add("adspath");
				container.Add("mailNickname");
				container.Add("adm-AzureGroupType");
			}

			public override void ProcessItemValues(IListItemValues itemValues)
			{
				var domainExchOrgTypeValue = GetDomainExchangeOrganizationType(itemValues);
				if (domainExchOrgTypeValue != null)
				{
					if (((ExchangeOrgTypes)domainExchOrgTypeValue & ExchangeOrgTypes.OnPremise) > 0)
					{
						if (itemValues.GetColumnValue("mailNickname") != null)
						{
							AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasOnPremiseMailEnabledRecipient;
						}
						else
						{
							AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasNotExchangeRecipient;
						}
					}

					if (((ExchangeOrgTypes)domainExchOrgTypeValue & ExchangeOrgTypes.Online) > 0)
					{
						AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasExchangeOnlineRecipient;
					}
				}

				if (DetermineHasObjectCanBeAddedToGroup(itemValues))
				{
					AdditionalData |= DirectoryObjectListItemTypeInfoFlags.HasObjectCanBeAddedToGroup;
				}
			}

			private bool DetermineHasObjectCanBeAddedToGroup(IListItemValues itemValues)
			{
				DirectoryObjectEntitySubtype subtype = TypeInfo.EntitySubtype as DirectoryObjectEntitySubtype;
				if (subtype == null)
				{
					return true;
				}

				// Only non Active Directory groups are checked further; Active Directory objects
				// and non-groups can always be added to a group.
				if ((subtype.DirectoryType & global::Daldalio.Adaxes.Directory.DirectoryTypes.OnPremise) != 0)
				{
					return true;
				}

				if (subtype.ObjectTypeCode != DirectoryObjectTypeCode.Group)
				{
					return true;
				}

				int? groupTypeFlags = (int?)itemValues.GetColumnValue("adm-AzureGroupType");
				if (groupTypeFlags == null)
				{
					return true;
				}

				// Only an adm-AzureGroupType of exactly 0x1 blocks adding to a group; a missing
				// value allows it.
				return (groupTypeFlags != 0x1);
			}
		}
	}
}
