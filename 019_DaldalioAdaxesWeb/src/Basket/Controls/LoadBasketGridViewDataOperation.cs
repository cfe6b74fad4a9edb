/*
 * Builds the grid rows for the current user's basket, asynchronously. BeginFetchDataItems either
 * reads only the selected row keys on a thread-pool thread, or loads every basket item through a
 * chain of callbacks. That chain runs a directory search by objectGuid, then a second search under
 * the service's configuration root for items not yet found, then adds placeholder rows for
 * whatever is still missing. A FetchAllItemsContext travels through the chain, holding the shared
 * result list and a map whose non-null entries mark items not found so far. Results and errors are
 * handed back through SetAsCompleted on the AsyncResult that EndFetchDataItems later reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.Basket.UserControls;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Security;

using Strings = Daldalio.Adaxes.Web.Resources.Strings;

namespace Daldalio.Adaxes.Web.Basket.Controls
{
	/// <summary>
	/// Defines logic of loading data for basket grid view.
	/// </summary>
	public class LoadBasketGridViewDataOperation : LoadGridViewDataOperation
	{
		public LoadBasketGridViewDataOperation(PendingOperationStatus status) : base(status) {}

		/// <summary>
		/// Paging is refused outright, so the whole basket is returned in one piece. An
		/// only-selected request takes the selected-row path unless every row is selected; in that
		/// case the full basket is fetched instead.
		/// </summary>
		protected override IAsyncResult BeginFetchDataItems(FetchGridDataItemsParams parameters,
			AsyncCallback callback, object state)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			if (parameters.PagingInfo != null)
			{
				throw new NotSupportedException();
			}
			if (parameters.FetchOnlySelectedItems && !GridViewSelectRowColumn.AllRowsSelected)
			{
				return BeginFetchSelectedItems(parameters, callback, state);
			}
			else
			{
				return BeginFetchAllItems(parameters, callback, state);
			}
		}

		/// <summary>
		/// The cast assumes the IAsyncResult came from BeginFetchDataItems; both fetch paths create
		/// an AsyncResult of exactly this type.
		/// </summary>
		protected override IList<GridViewRowDataItem> EndFetchDataItems(IAsyncResult asyncResult)
		{
			var asyncResultCustom = (AsyncResult<IList<GridViewRowDataItem>>)asyncResult;
			return asyncResultCustom.EndInvoke();
		}

		/// <summary>
		/// objectGuid is always requested for two reasons: found directory objects can then be
		/// matched back to basket entries in AddDirectoryObjectsToResult, and rows carry the ID
		/// that RemoveFromBasketOperationExecutor needs.
		/// </summary>
		protected override HashSet<string> GetRequiredFields()
		{
			HashSet<string> fields = base.GetRequiredFields();
			fields.Add("objectGuid");
			return fields;
		}

		/// <summary>
		/// Reads the basket from the current user's saved UI settings and starts the directory
		/// search; unless the basket is empty, the returned AsyncResult completes later from a
		/// callback.
		/// </summary>
		private IAsyncResult BeginFetchAllItems(FetchGridDataItemsParams parameters,
			AsyncCallback callback, object state)
		{
			var asyncResult = new AsyncResult<IList<GridViewRowDataItem>>(callback, state);

			var userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
			UserUISettings settings = userInfo.LoadUserSettings(View.Context);
			BasketItemCollection basketItemCollection = settings.Basket.Items;

			// An empty basket completes at once. True is passed only here, since the result is set
			// before the caller gets the AsyncResult back.
			if (basketItemCollection.Count == 0)
			{
				asyncResult.SetAsCompleted(new GridViewRowDataItem[0], true);
				return asyncResult;
			}

			// The context copies each item into a map keyed by object ID. Sort and property list
			// are taken from the request once, so both searches use the same ones.
			var context = new FetchAllItemsContext(basketItemCollection, asyncResult);
			context.CancelIfOperaionLeft = parameters.CancelIfOperationLeft;
			context.SortOptions = CreateSortOptions(parameters);
			context.RequiredPropertyNames = CreateRequiredPropertyNames(parameters);

			AsyncFetchAllItemsInAD(context);

			return asyncResult;
		}

		private void AsyncFetchAllItemsInAD(FetchAllItemsContext context)
		{
			// One filter ORs together the objectGuid of every basket item, e.g. two items give one
			// filter matching either GUID, so a single search covers the whole basket.
			string searchFilter = FilterBuilder.CombineWithOr("objectGuid", context.BasketMap.Keys);
			DirectoryObjectSearcher searcher;

			try
			{
				searcher = CreateSearcher(null, context, searchFilter);
			}
			catch (COMException ex)
			{
				// For these two Win32 codes the backend search is started instead; any other
				// exception is rethrown, so the caller sees the failure.
				if (ex.ErrorCode == ComHresult.FromWin32(8240) ||
					ex.ErrorCode == ComHresult.FromWin32(8202))
				{
					AsyncFetchAllItemsInBackend(context);
					return;
				}
				throw;
			}
			// The context and searcher travel together as the async state, because the callback
			// needs the searcher to end the search and the context to store results.
			searcher.BeginExecuteSearch(FetchAllItemsInADComplete, new object[] { context, searcher });
		}

		private void FetchAllItemsInADComplete(IAsyncResult asyncResult)
		{
			var state = (object[])asyncResult.AsyncState;
			var context = (FetchAllItemsContext)state[0];
			var searcher = (DirectoryObjectSearcher)state[1];

			IList<DirectoryObjectInfo> directoryObjects;
			try
			{
				directoryObjects = searcher.EndExecuteSearch(asyncResult);
			}
			catch (Exception ex)
			{
				// A failed directory search completes the whole fetch with that error, and the
				// backend search is not attempted.
				context.AsyncResult.SetAsCompleted(ex, false);
				return;
			}
			// Found objects become rows, and their map entries are set to null, so the backend
			// step only looks for what is still missing.
			context.AddDirectoryObjectsToResult(directoryObjects);

			AsyncFetchAllItemsInBackend(context);
		}

		private void AsyncFetchAllItemsInBackend(FetchAllItemsContext context)
		{
			// Items whose map value is still non-null were not returned by the directory search.
			// When that search was skipped by the fallback in AsyncFetchAllItemsInAD, this is
			// every basket item.
			var unavailableObjectGuids = new List<byte[]>();
			foreach (KeyValuePair<byte[], BasketItem> pair in context.BasketMap)
			{
				if (pair.Value != null)
				{
					unavailableObjectGuids.Add(pair.Key);
				}
			}

			// Everything was found, so the rows gathered so far are the final result.
			if (unavailableObjectGuids.Count == 0)
			{
				context.AsyncResult.SetAsCompleted(context.ResultDataItems, false);
				return;
			}

			string backendSearchFilter;
			IAdmService service;
			string configurationRootPath;
			DirectoryObjectSearcher searcher;

			try
			{
				backendSearchFilter = FilterBuilder.CombineWithOr("objectGuid", unavailableObjectGuids);
				service = AdaxesServiceFactory.Instance.GetNearestService(View.Context);
				// The second search is rooted at the service's configuration root container, while
				// the first search passed a null base path.
				configurationRootPath = service.Backend.GetConfigurationContainerPath("ConfigurationRoot");
				searcher = CreateSearcher(configurationRootPath, context, backendSearchFilter);
				searcher.BeginExecuteSearch(FetchAllItemsInBackendComplete, new object[] { context, searcher });
			}
			catch (COMException ex)
			{
				// The same two codes that skip the directory search also skip this one; the
				// still-missing items then become placeholder rows instead of an error.
				if (ex.ErrorCode == ComHresult.FromWin32(8240) ||
					ex.ErrorCode == ComHresult.FromWin32(8202))
				{
					CompleteFetchingAllItems(context);
					return;
				}
				context.AsyncResult.SetAsCompleted(ex, false);
			}
			catch (Exception ex)
			{
				// Any other failure, including getting the service, completes the fetch with that
				// exception.
				context.AsyncResult.SetAsCompleted(ex, false);
			}
		}

		/// <summary>
		/// Runs when the backend search finishes: it collects the searcher's results, adds them as
		/// rows and then adds placeholders for anything still missing.
		/// </summary>
		private static void FetchAllItemsInBackendComplete(IAsyncResult asyncResult)
		{
			var state = (object[])asyncResult.AsyncState;
			var context = (FetchAllItemsContext)state[0];
			var searcher = (DirectoryObjectSearcher)state[1];

			IList<DirectoryObjectInfo> directoryObjects;
			try
			{
				directoryObjects = searcher.ExecuteSearch();
			}
			catch (Exception ex)
			{
				context.AsyncResult.SetAsCompleted(ex, false);
				return;
			}
			context.AddDirectoryObjectsToResult(directoryObjects);
			CompleteFetchingAllItems(context);
		}

		/// <summary>
		/// Each basket item still unmatched after both searches gets an
		/// UnavailableObjectGridViewRowDataItem built from its stored name and ID. These rows are
		/// appended after the found objects, and the list then becomes the result.
		/// </summary>
		private static void CompleteFetchingAllItems(FetchAllItemsContext context)
		{
			foreach (var pair in context.BasketMap)
			{
				if (pair.Value != null)
				{
					var dataItem = new UnavailableObjectGridViewRowDataItem(pair.Value.ObjectName, new Guid(pair.Value.GetObjectId()));
					context.ResultDataItems.Add(dataItem);
				}
			}
			context.AsyncResult.SetAsCompleted(context.ResultDataItems, false);
		}

		/// <summary>
		/// baseObjectPath is null for the directory search and is the configuration root path for
		/// the backend search. Results come in pages of 100 from a subtree search, without caching
		/// and without following referrals.
		/// </summary>
		private DirectoryObjectSearcher CreateSearcher(string baseObjectPath, FetchAllItemsContext context, string searchFilter)
		{
			var searcher = new DirectoryObjectSearcher(baseObjectPath, View.Context);
			searcher.CacheResults = false;
			searcher.CancelOperationNotifier = new CancelOperationNotifier(context.CancelIfOperaionLeft, this);
			searcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
			searcher.SearchFilter = searchFilter;
			searcher.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;
			searcher.SetPropertiesToLoad(context.RequiredPropertyNames);
			searcher.Sort = context.SortOptions;
			searcher.PageSize = 100;

			return searcher;
		}

		/// <summary>
		/// The selected-row work is queued to the thread pool and the AsyncResult is returned at
		/// once; AsyncFetchSelectedItems completes it.
		/// </summary>
		private IAsyncResult BeginFetchSelectedItems(FetchGridDataItemsParams parameters,
			AsyncCallback callback, object state)
		{
			var asyncResult = new AsyncResult<IList<GridViewRowDataItem>>(callback, state);
			ThreadPoolHelper.QueueThreadPoolWorkItem(
				AsyncFetchSelectedItems, new object[] { asyncResult, parameters });
			return asyncResult;
		}

		private void AsyncFetchSelectedItems(object state)
		{
			var stateValues = (object[])state;
			var asyncResult = (AsyncResult<IList<GridViewRowDataItem>>)stateValues[0];
			var parameters = (FetchGridDataItemsParams)stateValues[1];

			List<GridViewRowDataItem> resultDataItems;

			try
			{
				var availableObjectPaths = new List<string>();
				var unavailableObjectGuids = new List<byte[]>();
				// Row keys come in two shapes: an ADS path for objects read from the directory, or
				// a GUID string for basket items shown as unavailable. A key that parses as
				// neither is dropped silently by the empty catches below.
				foreach (string rowKey in GridViewSelectRowColumn.SelectedRowKeys)
				{
					AdsPath path;
					if (AdsPath.TryParse(rowKey, out path))
					{
						availableObjectPaths.Add(rowKey);
					}
					else
					{
						try
						{
							// Turned into the same byte form that is compared with
							// BasketItem.GetObjectId in AddUnavailableObjects.
							var rowGuid = new Guid(rowKey);
							byte[] guidBytes = rowGuid.ToByteArray();
							unavailableObjectGuids.Add(guidBytes);
						}
						catch (FormatException)
						{
						}
						catch (OverflowException)
						{
						}
					}
				}

				// Capacity equals the number of parsed keys, e.g. 3 paths and 2 GUIDs reserve 5
				// slots.
				resultDataItems = new List<GridViewRowDataItem>(availableObjectPaths.Count + unavailableObjectGuids.Count);

				if (availableObjectPaths.Count > 0)
				{
					AddAvailableObjects(parameters, availableObjectPaths, resultDataItems);
				}
				if (unavailableObjectGuids.Count > 0)
				{
					AddUnavailableObjects(unavailableObjectGuids, resultDataItems);
				}
			}
			catch (Exception ex)
			{
				// A failure in either lookup completes the request with that exception and no
				// partial rows.
				asyncResult.SetAsCompleted(ex, false);
				return;
			}

			asyncResult.SetAsCompleted(resultDataItems, false);
		}

		private void AddAvailableObjects(FetchGridDataItemsParams parameters, List<string> availableObjectPaths, List<GridViewRowDataItem> resultDataItems)
		{
			ICollection<string> propertyNames = CreateRequiredPropertyNames(parameters);
			AdmSortOption sortOptions = CreateSortOptions(parameters);

			// Objects are read by path in one call, using the same property list and sort as the
			// full-basket search.
			IList<DirectoryObjectInfo> directoryObjects =
				DirectoryObjectSearcher.SearchObjects(availableObjectPaths, propertyNames, sortOptions, View.Context);
			foreach (var directoryObject in directoryObjects)
			{
				var resultDataItem = new DirectoryGridViewRowDataItem(directoryObject);
				resultDataItems.Add(resultDataItem);
			}
		}

		private void AddUnavailableObjects(List<byte[]> unavailableObjectGuids, List<GridViewRowDataItem> resultDataItems)
		{
			// Sorting with the same comparer used in the lookup lets each basket item be found by
			// binary search, e.g. 1,000 selected GUIDs cost about 10 comparisons per basket item
			// instead of 1,000.
			unavailableObjectGuids.Sort(ByteArrayComparer.Default);

			var userInfo = AuthenticatedUserInfo.GetCurrentUserInfo(View.Context);
			UserUISettings settings = userInfo.LoadUserSettings(View.Context);
			BasketItemCollection basketItemCollection = settings.Basket.Items;
			// The basket is reloaded because a selected key carries only the GUID, while the row
			// also needs the stored object name. Selected GUIDs with no basket item produce no
			// row.
			foreach (BasketItem basketItem in basketItemCollection)
			{
				byte[] basketItemId = basketItem.GetObjectId();
				if (unavailableObjectGuids.BinarySearch(basketItemId, ByteArrayComparer.Default) >= 0)
				{
					var resultDataItem = new UnavailableObjectGridViewRowDataItem(
						basketItem.ObjectName, new Guid(basketItemId));
					resultDataItems.Add(resultDataItem);
				}
			}
		}

		/// <summary>
		/// Returns null when the grid has no sort expression; that null is passed on as the
		/// searcher's Sort and to SearchObjects.
		/// </summary>
		private static AdmSortOption CreateSortOptions(FetchGridDataItemsParams parameters)
		{
			if (!string.IsNullOrEmpty(parameters.SortExpression))
			{
				return parameters.SortDirection == System.Web.UI.WebControls.SortDirection.Ascending
					? new AdmSortOption(parameters.SortExpression, Adsi.Utils.AdmSortDirection.Ascending)
					: new AdmSortOption(parameters.SortExpression, Adsi.Utils.AdmSortDirection.Descending);
			}

			return null;
		}

		/// <summary>
		/// When the grid asks for no fields, the single name "1.1" is passed instead of an empty
		/// list.
		/// </summary>
		private static ICollection<string> CreateRequiredPropertyNames(FetchGridDataItemsParams parameters)
		{
			if (parameters.RequiredFieldNames.Count > 0)
			{
				return parameters.RequiredFieldNames;
			}

			return new[] { "1.1" };
		}

		/// <summary>
		/// State shared by the chain of full-basket callbacks. BasketMap starts with every item,
		/// and as searches return objects their entries are set to null; values still non-null at
		/// the end are the items shown as unavailable.
		/// </summary>
		private class FetchAllItemsContext
		{
			#region Fields
			private AsyncResult<IList<GridViewRowDataItem>> asyncResult;
			private Dictionary<byte[], BasketItem> basketMap;
			private AdmSortOption sortOptions;
			private bool cancelIfOperaionLeft;
			private ICollection<string> requiredPropertyName;
			private List<GridViewRowDataItem> resultDataItems;
			#endregion

			#region Constructors
			public FetchAllItemsContext(BasketItemCollection basketItems, AsyncResult<IList<GridViewRowDataItem>> asyncResult)
			{
				// Keyed with ByteArrayComparer.Default, the same comparer used to look up the
				// objectGuid bytes that searches return. A repeated ID keeps the last item.
				this.basketMap = new Dictionary<byte[], BasketItem>(basketItems.Count, ByteArrayComparer.Default);
				foreach (BasketItem basketItem in basketItems)
				{
					this.basketMap[basketItem.GetObjectId()] = basketItem;
				}
				this.asyncResult = asyncResult;
				this.resultDataItems = new List<GridViewRowDataItem>();
			}
			#endregion

			#region Public properties
			public AsyncResult<IList<GridViewRowDataItem>> AsyncResult
			{
				get
				{
					return this.asyncResult;
				}
			}

			public Dictionary<byte[], BasketItem> BasketMap
			{
				get
				{
					return this.basketMap;
				}
			}

			public bool CancelIfOperaionLeft
			{
				get
				{
					return this.cancelIfOperaionLeft;
				}
				set
				{
					this.cancelIfOperaionLeft = value;
				}
			}

			public AdmSortOption SortOptions
			{
				get
				{
					return this.sortOptions;
				}
				set
				{
					this.sortOptions = value;
				}
			}

			public ICollection<string> RequiredPropertyNames
			{
				get
				{
					return this.requiredPropertyName;
				}
				set
				{
					this.requiredPropertyName = value;
				}
			}

			public List<GridViewRowDataItem> ResultDataItems
			{
				get
				{
					return this.resultDataItems;
				}
			}
			#endregion

			#region Public methods
			/// <summary>
			/// Every returned object becomes a row, even one whose objectGuid is not in the basket.
			/// Only matching entries are nulled, and objects without objectGuid leave the map
			/// unchanged.
			/// </summary>
			public void AddDirectoryObjectsToResult(IList<DirectoryObjectInfo> directoryObjects)
			{
				foreach (var directoryObject in directoryObjects)
				{
					var resultDataItem = new DirectoryGridViewRowDataItem(directoryObject);
					this.ResultDataItems.Add(resultDataItem);

					if (directoryObject.Contains("objectGuid"))
					{
						var guidBytes = directoryObject.GetPropertyValue<byte[]>("objectGuid");
						if (this.BasketMap.ContainsKey(guidBytes))
						{
							this.BasketMap[guidBytes] = null;
						}
					}
				}
			}
			#endregion
		}
	}
}
