using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    /// <summary>
    /// Provides base for implementations of the operation which loads data shown in GridView.
    /// </summary>
    public abstract class DirectorySearcherLoadGridViewOperation : LoadGridViewDataOperation
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectorySearcherLoadGridViewOperation"/> class.
        /// </summary>
        /// <param name="status">The asynchronous operation status.</param>
        protected DirectorySearcherLoadGridViewOperation(
            PendingOperationStatus status)
            : base(status)
        {
        }


        #endregion


        #region Overrides

        /// <summary>
        /// When overridden in the derived class, begins the asynchronous operation of loading fetched data items.
        /// </summary>
        /// <param name="parameters">The parameters which are used to fetch grid data items.</param>
        /// <param name="callback">The asynchronous operation callback.</param>
        /// <param name="state">The asynchronous operation state.</param>
        /// <returns>
        /// The <see cref="IAsyncResult"/> object.
        /// </returns>
        protected override IAsyncResult BeginFetchDataItems(
            FetchGridDataItemsParams parameters,
            AsyncCallback callback,
            object state)
        {
            // The result object is created before the fetch starts, so a callback that fires
            // synchronously still has a target to complete.
            AsyncResult<IList<GridViewRowDataItem>> asyncResult =
                new AsyncResult<IList<GridViewRowDataItem>>(callback, state);

            // Every step of the fetch reports back through this result object, success or
            // exception, so callers only see failures through EndFetchDataItems.
            FetchDataItemsAsync(parameters, asyncResult);

            return asyncResult;
        }

        /// <summary>
        /// When overridden in the dervided class, indicates the end of the asynchronous operation of loading
        /// fetched data items.
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation result.</param>
        /// <returns>
        /// The list of <see cref="GridViewRowDataItem"/> objects which represent fetched grid data items.
        /// </returns>
        protected override IList<GridViewRowDataItem> EndFetchDataItems(
            IAsyncResult asyncResult)
        {
            AsyncResult<IList<GridViewRowDataItem>> typedAsyncResult =
                (AsyncResult<IList<GridViewRowDataItem>>)asyncResult;

            // Rethrows any exception stored by the search chain, including
            // OperationCanceledException from the cancel notifier.
            return typedAsyncResult.EndInvoke();
        }


        #endregion


        #region Methods

        /// <summary>
        /// Creates the object which describes paging info for underlying
        /// directory object searcher.
        /// </summary>
        /// <param name="pagingInfo">
        /// The paging info for grid data items.
        /// </param>
        /// <returns>
        /// The <see cref="AdmSearchPagingInfo"/> object.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="pagingInfo"/> is <see langword="null"/>.
        /// </exception>
        protected virtual AdmSearchPagingInfo CreateSearchPagingInfo(
            FetchGridDataItemsPagingInfo pagingInfo)
        {
            if (pagingInfo == null)
                throw new ArgumentNullException("pagingInfo");

            // The searcher's first index is one-based while the grid's is zero-based, hence the
            // plus one. The size runs up to MaxRequiredRowIndex, past the visible pages, so that
            // the total row count can be estimated. Example: FirstRowIndex 0 and
            // MaxRequiredRowIndex 101 give start 1 and size 101.
            return new AdmSearchPagingInfo(
                pagingInfo.FirstRowIndex + 1,
                pagingInfo.MaxRequiredRowIndex - pagingInfo.FirstRowIndex,
                this.LoadSearchCookie());
        }

        /// <summary>
        /// Corrects loaded directory objects.
        /// </summary>
        /// <param name="parameters">The fetch operation parameters.</param>
        /// <param name="directoryObjects">The directory objects.</param>
        /// <returns>The list of corrected directory objects.</returns>
        protected virtual IList<DirectoryObjectInfo> CorrectDirectoryObjects(
            FetchGridDataItemsParams parameters, IList<DirectoryObjectInfo> directoryObjects)
        {
            // Derived classes may filter or reorder the list here. It runs before the paging
            // cookie is saved and before the rows are counted.
            return directoryObjects;
        }

        /// <summary>
        /// Creates the search filter for directory searcher which should
        /// fetch only the selected objects displayed in the grid view.
        /// </summary>
        /// <returns>
        /// The search filter string.
        /// </returns>
        protected string CreateSelectedAvailableObjectsSearchFilter()
        {
            // Only row keys that parse as DN paths go into the filter. Other keys are skipped
            // silently.
            ICollection<string> selectedRowKeys = this.GridViewSelectRowColumn.SelectedRowKeys;

            StringBuilder filterStringBuilder = new StringBuilder();
            filterStringBuilder.Append("(|");

            // Tracks whether any term was added, because a bare "(|)" is not a usable filter.
            bool hasObjectsToFilter = false;

            AdsPath adsPath;
            foreach (string rowKey in selectedRowKeys)
            {
                if (AdsPath.TryParse(rowKey, out adsPath)
                    && adsPath.PathType == AdsPathType.DN)
                {
                    // include selected row into filter
                    filterStringBuilder.Append(
                        FilterBuilder.Create(
                            "distinguishedName",
                            adsPath.DN));

                    hasObjectsToFilter = true;
                }
            }

            filterStringBuilder.Append(")");

            // Null means no selected row could be expressed as a filter. Callers map this to an
            // empty filter, which yields no rows.
            if (!hasObjectsToFilter)
                return null;

            return filterStringBuilder.ToString();
        }


        #endregion


        #region Private & internal

        /// <summary>
        /// Fetches data items asynchronously.
        /// </summary>
        /// <param name="parameters">
        /// The parameters which depict how to fetch data items.
        /// </param>
        /// <param name="asyncResult">
        /// The asynchronous operation result.
        /// </param>
        private void FetchDataItemsAsync(
            FetchGridDataItemsParams parameters,
            AsyncResult<IList<GridViewRowDataItem>> asyncResult)
        {
            DirectoryObjectSearcher directorySearcher;

            // try to create directory searcher for the specified base object
            IAdmTop baseObject = this.BaseObject;
            // With no base object, the search runs from the context's default root instead.
            if (baseObject != null)
                directorySearcher = new DirectoryObjectSearcher(this.BaseObject);
            else
                directorySearcher = new DirectoryObjectSearcher((AdsPath)null, this.View.Context);

            // The searcher and parameters travel in the state array. The callbacks read them back
            // by fixed position: result at 0, searcher at 1, parameters at 2.
            this.BeginCreateSearchFilter(
                parameters,
                this.CreateSearchFilterComplete,
                new object[] { asyncResult, directorySearcher, parameters });
        }


        /// <summary>
        /// Processes creation of search filter for an operation of loading
        /// grid data rows.
        /// </summary>
        /// <param name="asyncResult">
        /// The asynchronous result.
        /// </param>
        private void CreateSearchFilterComplete(
            IAsyncResult asyncResult)
        {
            object[] asyncState = (object[])asyncResult.AsyncState;
            AsyncResult<IList<GridViewRowDataItem>> result =
                (AsyncResult<IList<GridViewRowDataItem>>)asyncState[0];
            // Same layout as the state array built in FetchDataItemsAsync. Changing the order here
            // breaks the cast.
            DirectoryObjectSearcher directorySearcher =
                (DirectoryObjectSearcher)asyncState[1];
            FetchGridDataItemsParams parameters =
                (FetchGridDataItemsParams)asyncState[2];

            try
            {
                // get search filter
                string searchFilter = EndCreateSearchFilter(asyncResult);
                directorySearcher.SearchFilter = searchFilter;
            }
            catch (Exception exc)
            {
                // A failure while building the filter ends the fetch, and the searcher never runs.
                result.SetAsCompleted(exc, false);
                return;
            }

            // An empty filter means there is nothing to match, so an empty row list is returned
            // and no directory query is made.
            if (string.IsNullOrEmpty(directorySearcher.SearchFilter))
            {
                // no objects to search for
                result.SetAsCompleted(new GridViewRowDataItem[0], false);
                return;
            }

            // now we have all required information to initiate data loading asynchronously

            try
            {
                // set searcher parameters

                directorySearcher.CancelOperationNotifier =
                    new CancelOperationNotifier(
                        parameters.CancelIfOperationLeft, this);

                // Results are read once per request, so caching them would only hold memory.
                directorySearcher.CacheResults = false;

                directorySearcher.SearchScope = this.SearchScope;
                // Referrals are not followed, which keeps the search inside the server that was
                // contacted.
                directorySearcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;

                if (parameters.PagingInfo != null)
                {
                    // With paging, the saved cookie continues the server-side paged result.
                    // Without paging, a plain page size of 100 is used.
                    directorySearcher.PagingInfo = this.CreateSearchPagingInfo(parameters.PagingInfo);
                }
                else
                {
                    // Fixed page size used when the grid does not page.
                    directorySearcher.PageSize = 100;
                }

                if (!string.IsNullOrEmpty(parameters.SortExpression))
                {
                    directorySearcher.Sort = new AdmSortOption(
                        parameters.SortExpression,
                        parameters.SortDirection == SortDirection.Ascending ?
                            AdmSortDirection.Ascending : AdmSortDirection.Descending);
                }

                // "1.1" asks the server for no attributes at all. Only object identity is then
                // returned, for example when every column is hidden.
                if (parameters.RequiredFieldNames.Count > 0)
                {
                    directorySearcher.SetPropertiesToLoad(parameters.RequiredFieldNames);
                }
                else
                {
                    directorySearcher.SetPropertiesToLoad(
                        new string[] { "1.1" });
                }

                // start asynchronous loading of data
                directorySearcher.BeginExecuteSearch(
                    this.ExecuteSearchComplete,
                    new object[] { result, directorySearcher, parameters });
            }
            catch (Exception exc)
            {
                // Any setup or begin failure is delivered through the result object and never
                // reaches the caller as a thrown exception.
                result.SetAsCompleted(exc, false);
            }
        }


        /// <summary>
        /// Processes next (next page or cancel complete) step of loading data in the grid view.
        /// </summary>
        private void ExecuteSearchComplete(
            IAsyncResult asyncResult)
        {
            object[] asyncState = (object[])asyncResult.AsyncState;
            AsyncResult<IList<GridViewRowDataItem>> result =
                (AsyncResult<IList<GridViewRowDataItem>>)asyncState[0];
            DirectoryObjectSearcher directorySearcher =
                (DirectoryObjectSearcher)asyncState[1];
            FetchGridDataItemsParams parameters =
                (FetchGridDataItemsParams)asyncState[2];

            IList<GridViewRowDataItem> gridDataItems;
            try
            {
                IList<DirectoryObjectInfo> directoryObjects =
                    directorySearcher.EndExecuteSearch(asyncResult);

                // correct loaded objects
                directoryObjects = this.CorrectDirectoryObjects(parameters, directoryObjects);

                // save result paging cookie
                if (parameters.PagingInfo != null)
                {
                    // The cookie is only meaningful for paged searches, so it is saved only when
                    // paging info exists.
                    byte[] cookie = directorySearcher.GetResultPagingCookie();
                    this.SaveSearchCookie(cookie);
                }

                // convert loaded directory objects to grid view data items
                gridDataItems = ConvertDirectoryObjectsToDataItems(
                    parameters,
                    directoryObjects);
            }
            catch (Exception exc)
            {
                // Cancellation shows up here as OperationCanceledException and is passed on
                // unchanged, so the caller can tell it apart from other errors.
                result.SetAsCompleted(exc, false);
                return;
            }

            result.SetAsCompleted(gridDataItems, false);
        }


        /// <summary>
        /// Converts <see cref="IList&lt;DirectoryObjectInfo&gt;"/> to <see cref="IList&lt;GridViewRowDataItem&gt;"/>
        /// </summary>
        private static IList<GridViewRowDataItem> ConvertDirectoryObjectsToDataItems(
            FetchGridDataItemsParams parameters,
            IList<DirectoryObjectInfo> directoryObjects)
        {
            int actualRowCount;

            // Without paging, every loaded object becomes a row.
            if (parameters.PagingInfo == null)
            {
                actualRowCount = directoryObjects.Count;
            }
            else
            {
                // correct paging - set actual value of total row count

                if (directoryObjects.Count == 0)
                {
                    // assume that total row count is the maximum of all required
                    // row indexes (if nothing found => set value of first row index)
                    parameters.PagingInfo.TotalRowCount =
                        (parameters.PagingInfo.FirstRowIndex == 0) ?
                            0 : parameters.PagingInfo.FirstRowIndex;
                }
                else
                {
                    // Sets TotalRowCount to an estimate: the rows before the window plus the rows
                    // found, which can include the look-ahead beyond the visible pages. Example:
                    // FirstRowIndex 20 and 57 objects found give a total of 77.
                    parameters.PagingInfo.TotalRowCount =
                        parameters.PagingInfo.FirstRowIndex + directoryObjects.Count;
                }

                // Only the rows of the requested pages are shown. The extra look-ahead rows serve
                // just to estimate the total. Example: 57 found with RowCount 20 gives 20 rows.
                actualRowCount =
                    Math.Min(directoryObjects.Count, parameters.PagingInfo.RowCount);
            }

            List<GridViewRowDataItem> gridDataItems =
                new List<GridViewRowDataItem>(actualRowCount);

            for (int i = 0; i < actualRowCount; i++)
            {
                DirectoryObjectInfo directoryObject = directoryObjects[i];
                GridViewRowDataItem gridDataItem = new DirectoryGridViewRowDataItem(directoryObject);
                gridDataItems.Add(gridDataItem);
            }

            return gridDataItems;
        }


        #endregion


        #region Virtual & abstract members

        /// <summary>
        /// Gets the base object.
        /// </summary>
        protected abstract IAdmTop BaseObject
        {
            get;
        }


        /// <summary>
        /// Gets the value which indicates the scope of directory search.
        /// </summary>
        protected abstract ADS_SCOPEENUM SearchScope
        {
            get;
        }


        /// <summary>
        /// When overridden in the derived class, begins the asynchronous operations of creating search filter.
        /// </summary>
        /// <param name="parameters">The parameters which are used to fetch grid data items.</param>
        /// <param name="callback">The asynchronous operation callback.</param>
        /// <param name="state">The asynchronous operation state.</param>
        /// <returns>
        /// The <see cref="IAsyncResult"/> object.
        /// </returns>
        protected abstract IAsyncResult BeginCreateSearchFilter(FetchGridDataItemsParams parameters, AsyncCallback callback, object state);

        /// <summary>
        /// When overridden in the derived class, indicates the end of the asynchronous operation of creating search filter.
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation result.</param>
        protected abstract string EndCreateSearchFilter(IAsyncResult asyncResult);


        /// <summary>
        /// When overridden in the derived class, loads the search cookie to use
        /// fo retrieving page of result.
        /// </summary>
        /// <returns>
        /// The search cookie.
        /// </returns>
        protected abstract byte[] LoadSearchCookie();

        /// <summary>
        /// When overridden in the derived class, saves the search cookie
        /// which could be used for retrieving of next paged result page.
        /// </summary>
        /// <param name="cookie">The search cookie.</param>
        protected abstract void SaveSearchCookie(byte[] cookie);


        #endregion
    }
}
