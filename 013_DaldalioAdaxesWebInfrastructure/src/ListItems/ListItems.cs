using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.ListItems;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Infrastructure.Common;

namespace Daldalio.Adaxes.Web.Infrastructure.ListItems
{
	/// <summary>
	/// Wraps a service list of items. All service calls go through HandleException so that service
	/// errors surface as application exceptions.
	/// </summary>
	[ServiceRegistration(typeof(IListItems))]
	public class ListItems : BaseAdsiAdapter<AdmListItemsSyncHolder>,
		IListItems,
		IListItemIterator
	{
		public ListItems(
			AdmListItemsSyncHolder adaptee,
			AdsiAdapterContext context,

			Func<IListItemCustomEntityFactory, IListItemEntityFactory> entityFactoryCreator,
			IListItemCustomEntityFactory customEntityFactory,
			ListItemsInternalCreator creator)
			: this(adaptee, context, entityFactoryCreator.Invoke(customEntityFactory), creator)
		{
		}

		public ListItems(
			IAdmListItems admListItems,
			AdsiAdapterContext context,

			Func<IListItemCustomEntityFactory, IListItemEntityFactory> entityFactoryCreator,
			IListItemCustomEntityFactory customEntityFactory,
			ListItemsInternalCreator creator)
			: this(new AdmListItemsSyncHolder(admListItems), context, entityFactoryCreator, customEntityFactory, creator)
		{
		}

		public ListItems(AdmListItemsSyncHolder adaptee, AdsiAdapterContext context, IListItemEntityFactory entityFactory, ListItemsInternalCreator creator)
			: base(adaptee, context)
		{
			this.entityFactory = entityFactory;
			// The items object is also its own default iterator, so GetNextIDs and Reset here
			// share one cursor across all callers of this instance.
			itemsIterator = (IAdmListItemIterator)Adaptee.Items;
			this.creator = creator;
		}

		#region Public Properties(2)

		/// <summary>
		/// Gets whether the generation was completed.
		/// </summary>
		public bool Completed
		{
			get
			{
				try
				{
					return Adaptee.Items.Completed;
				}
				catch (Exception e)
				{
					throw HandleException(e);
				}
			}
		}

		/// <summary>
		/// Gets whether the generation was aborted.
		/// </summary>
		public bool Aborted
		{
			get
			{
				try
				{
					return Adaptee.Items.Aborted;
				}
				catch (Exception e)
				{
					throw HandleException(e);
				}
			}
		}

		/// <summary>
		/// Gets the exception received while generating the list of items or null if no exception occurred.
		/// </summary>
		public Exception GenerationException
		{
			get
			{
				Exception generationException;
				try
				{
					generationException = (Exception) Adaptee.Items.GenerationException;
				}
				catch (Exception e)
				{
					throw HandleException(e);
				}

				if (generationException == null)
					return null;

				// COM errors stored by the generation are normalized just like errors thrown by
				// calls.
				if (generationException is COMException comException)
					return Context.AdsiConvert.NormalizeException(comException);

				return generationException;
			}
		}
		#endregion Public Properties

		#region Public Methods(9)

		/// <summary>
		/// Gets the IDs of all the items stored in this list of items.
		/// </summary>
		/// <param name="throwIfGenerationNotCompleteArg">whether to throw an exception if the list of items generation is not complete.</param>
		public int[] GetAllItemIDs(bool throwIfGenerationNotCompleteArg)
		{
			try
			{
				return Adaptee.Items.GetAllItemIDs(throwIfGenerationNotCompleteArg);
			}
			catch (Exception e)
			{
				throw HandleException(e);
			}
		}

		/// <summary>
		/// Gets the identifiers for up to the next pageSizeArg items within the collection.
		/// </summary>
		public int[] GetNextIDs(int pageSizeArg)
		{
			try
			{
				return itemsIterator.GetNextIDs(pageSizeArg);
			}
			catch (Exception e)
			{
				throw HandleException(e);
			}
		}

		/// <summary>
		/// Resets the iterator so that it can start iterating the collection from the beginning.
		/// </summary>
		public void Reset()
		{
			try
			{
				itemsIterator.Reset();
			}
			catch (Exception e)
			{
				throw HandleException(e);
			}
		}

		/// <summary>
		/// Aborts the generation of the list of items.
		/// </summary>
		public void Abort()
		{
			try
			{
				Adaptee.Items.Abort();
			}
			catch (Exception e)
			{
				throw HandleException(e);
			}
		}

		/// <summary>
		/// Returns one entry per raw result, in the order of itemIDs.
		/// </summary>
		public IListItemValues[] GetColumnValues(int[] itemIDs, object[] columns)
		{
			if (itemIDs == null)
				throw new ArgumentNullException(nameof(itemIDs));
			if (columns == null)
				throw new ArgumentNullException(nameof(columns));

			var rawValues = GetRawColumnValues(itemIDs, columns);
			var values = new IListItemValues[rawValues.Length];
			for (int i = 0; i < rawValues.Length; i++)
			{
				// An item with no search result, e.g. a removed one, gets an empty row.
				if (rawValues[i] == null)
				{
					values[i] = new ListItemValues();
					continue;
				}
				var searchResult = Adsi.Search.AdmSearchResult.ToAdmSearchResult(rawValues[i]);
				values[i] = new ListItemValues(searchResult.Properties, searchResult.AdsPath);
			}

			return values;
		}

		/// <summary>
		/// Returns the collection of the ListItem objects with the specified IDs.
		/// </summary>
		public ListItem[] GetItems(int[] itemIDs, GetListItemsOptions options)
		{
			if (itemIDs == null)
				throw new ArgumentNullException(nameof(itemIDs));

			IAdmListItem[] admListItems;
			try
			{
				admListItems = Adaptee.Items.GetItems(itemIDs);
			}
			catch (Exception e)
			{
				throw HandleException(e);
			}

			// Columns are chosen from the actual item types on this page, so unrelated
			// type-specific columns are not requested.
			var propsToFetch = GetPropertiesToFetchListItems(admListItems, options);
			var columnValues = GetRawColumnValues(itemIDs, propsToFetch);
			return CreateListItems(admListItems, columnValues, options);
		}

		/// <summary>
		/// Gets the number of the items stored in this list of items.
		/// </summary>
		/// <param name="throwIfGenerationNotComplete">whether to throw an exception if the list of items generation is not complete.</param>
		public int GetCount(bool throwIfGenerationNotComplete)
		{
			try
			{
				return Adaptee.Items.GetCount(throwIfGenerationNotComplete);
			}
			catch (Exception e)
			{
				throw HandleException(e);
			}
		}

		/// <summary>
		/// Returns the type information of the list items with the specified IDs.
		/// Types that are not supported are skipped.
		/// </summary>
		public ListItemTypeInfo[] GetItemTypes(int[] itemIDs)
		{
			IAdmListItemTypeInfo[] admTypeInfos;
			try
			{
				// Column-value access on the shared holder is serialized through
				// ColumnValuesSyncRoot, including for copies created with the same holder.
				lock (Adaptee.ColumnValuesSyncRoot)
				{
					admTypeInfos = Adaptee.Items.GetItemTypes(itemIDs);
				}
			}
			catch (Exception e)
			{
				throw HandleException(e);
			}

			var typeInfos = new List<ListItemTypeInfo>(admTypeInfos.Length);
			for (int i = 0; i < admTypeInfos.Length; i++)
			{
				var admTypeInfo = admTypeInfos[i];
				ListItemTypeInfo typeInfo;
				try
				{
					typeInfo = entityFactory.CreateTypeInfo(admTypeInfo);
				}
				catch (NotSupportedException)
				{
					//A specific type of entity is not supported
					continue;
				}

				typeInfos.Add(typeInfo);
			}

			return typeInfos.ToArray();
		}

		/// <summary>
		/// This method fills columns of the Search Result, attached to list items corresponding to the passed identifiers, with appropriate
		/// values, so that these columns could be later retrieved by calling <b>ListItems.GetColumnValues</b>.
		/// </summary>
		/// <param name="itemIDsArg">array of identifiers of list items whose columns should be filled in</param>
		/// <param name="resetItemEntities">set to true if you want to reset the item entities also (paths to objects and other properties), otherwise false</param>
		/// <param name="columnNamesArg">names of columns to be filled in</param>
		public void ResetColumnValues(int[] itemIDsArg, bool resetItemEntities, string[] columnNamesArg)
		{
			if (itemIDsArg == null)
				throw new ArgumentNullException(nameof(itemIDsArg));
			if (columnNamesArg == null)
				throw new ArgumentNullException(nameof(columnNamesArg));

			// Case-insensitive, so a caller column that differs only in case from a reset column
			// is requested only once.
			var columnNamesSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			if (resetItemEntities)
			{
				entityFactory.AddColumnNamesToReset(columnNamesSet);
			}

			columnNamesSet.UnionWith(columnNamesArg);

			try
			{
				lock (Adaptee.ColumnValuesSyncRoot)
				{
					Adaptee.Items.ResetColumnValues(itemIDsArg, columnNamesSet.ToArray());
				}
			}
			catch (Exception e)
			{
				throw HandleException(e);
			}
		}

		/// <summary>
		/// Returns an instance of ListItems that contains a copy of the specified items of this instance.
		/// </summary>
		/// <param name="itemIDs">identifiers of list items in the instance that should be copied</param>
		public IListItems Copy(int[] itemIDs)
		{
			IAdmListItems copiedItems;
			lock (Adaptee.ColumnValuesSyncRoot)
			{
				if (itemIDs != null)
				{
					copiedItems = Adaptee.Items.Copy(itemIDs);
				}
				else
				{
					copiedItems = Adaptee.Items.Copy(null);
				}
			}

			// The copy gets a new sync holder with its own lock, but shares the entity factory.
			return creator(new AdmListItemsSyncHolder(copiedItems), entityFactory);
		}

		public IListItemChanges TrackChanges()
		{
			return ((IListItemChangesTracker)Adaptee.Items).TrackChanges();
		}

		public IListItemIterator CreateIterator()
		{
			return new ListItemIterator(Adaptee.Items.CreateIterator(), Context);
		}

		public void Ping()
		{
			try
			{
				Adaptee.Items.Ping();
			}
			catch (Exception e)
			{
				throw HandleException(e);
			}
		}

		#endregion Public Methods(9)

		#region Private Members(2)

		private readonly IAdmListItemIterator itemsIterator;

		private readonly IListItemEntityFactory entityFactory;

		private readonly ListItemsInternalCreator creator;

		private IAdmSearchResult[] GetRawColumnValues(int[] itemIDs, object[] columns)
		{
			IAdmSearchResult[] rawValues;
			try
			{
				Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmListItems.GetColumnValues");

				lock (Adaptee.ColumnValuesSyncRoot)
				{
					rawValues = Adaptee.Items.GetColumnValues(itemIDs, columns);
				}

				Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmListItems.GetColumnValues");
			}
			catch (Exception e)
			{
				Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmListItems.GetColumnValues", e.Message);
				throw HandleException(e);
			}

			return rawValues;
		}

		private object[] GetPropertiesToFetchListItems(IAdmListItem[] admListItems, GetListItemsOptions options)
		{
			var itemTypes = new HashSet<ADM_LISTITEMTYPE_ENUM>();
			foreach (var item in admListItems)
			{
				itemTypes.Add(item.Type);
			}

			var columnNamesSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			entityFactory.AddRequiredColumnNames(columnNamesSet, itemTypes, options);
			var propertiesToFetch = new object[columnNamesSet.Count];
			int count = 0;
			foreach (var columnName in columnNamesSet)
			{
				// Strips any range suffix from the column name so the bare attribute name is
				// requested.
				propertiesToFetch[count] = AttributeRange.ExtractAttributeName(columnName);
				count++;
			}

			return propertiesToFetch;
		}

		private ListItem[] CreateListItems(IAdmListItem[] admItems, IAdmSearchResult[] searchResults,
			GetListItemsOptions options)
		{
			// Items with no search result or an unsupported type leave a null slot, so the array
			// stays index-aligned with admItems.
			ListItem[] listItems = new ListItem[admItems.Length];
			for (int index = 0; index < admItems.Length; index++)
			{
				var admItem = admItems[index];
				ListItemStyle style = null;

				if (admItem.Style != null)
				{
					style = new ListItemStyle
					{
						TextColor = admItem.Style.TextColor == -1 ? null : $"#{admItem.Style.TextColor:X6}",
						BackgroundColor = admItem.Style.BackgroundColor == -1 ? null : $"#{admItem.Style.BackgroundColor:X6}",
						FontStyle = (ListItemFontStyles)admItem.Style.FontStyle
					};
				}

				var searchResult = searchResults[index];
				if (searchResult != null)
				{
					object entity;
					ListItemEntityType entityType;
					try
					{
						entity = entityFactory.CreateItemEntity(admItem, searchResult, options, out entityType);
					}
					catch (NotSupportedException)
					{
						//A specific type of entity is not supported
						continue;
					}

					listItems[index] = new ListItem(admItem.ID, entityType, entity, style);
				}
			}

			return listItems;
		}

		private Exception HandleException(Exception e)
		{
			// Lost connections to the service become RemoteObjectDetachedException. Everything
			// else is normalized.
			if (e is RemoteObjectUnavailableException || e is Adsi.Exceptions.ServiceUnavailableException)
				return new RemoteObjectDetachedException(e.Message);

			return Context.AdsiConvert.NormalizeException(e);
		}
		#endregion
	}
}
