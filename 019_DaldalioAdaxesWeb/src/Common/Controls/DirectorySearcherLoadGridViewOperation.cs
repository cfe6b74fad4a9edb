/*
 * Fills a grid from a directory search through a chain of asynchronous steps. BeginFetchDataItems
 * creates the main AsyncResult and calls FetchDataItemsAsync, which builds a searcher and asks the
 * subclass for a filter. CreateSearchFilterComplete then sets scope, paging or page size, sort and
 * the attributes to load, and starts the search. ExecuteSearchComplete lets subclasses adjust the
 * found objects, stores the paging cookie and turns the objects into rows. Each step passes the
 * main result, the searcher and the parameters along in one object array. A failure inside a
 * callback completes the main result with the exception, so it is rethrown from EndFetchDataItems.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Apm;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public abstract class DirectorySearcherLoadGridViewOperation : LoadGridViewDataOperation
    {
        protected abstract IAdmTop BaseObject {get;}

        protected abstract ADS_SCOPEENUM SearchScope {get;}

        protected abstract IAsyncResult BeginCreateSearchFilter(FetchGridDataItemsParams parameters,
            AsyncCallback callback, object state);

        protected abstract string EndCreateSearchFilter(IAsyncResult asyncResult);

        /// <summary>
        /// Subclasses keep the paging cookie between requests; CreateSearchPagingInfo reads it and
        /// ExecuteSearchComplete writes it back after every paged search.
        /// </summary>
        protected abstract byte[] LoadSearchCookie();

        protected abstract void SaveSearchCookie(byte[] cookie);

        protected DirectorySearcherLoadGridViewOperation(PendingOperationStatus status)
            : base(status)
        {
        }

        protected override IAsyncResult BeginFetchDataItems(FetchGridDataItemsParams parameters,
            AsyncCallback callback, object state)
        {
            AsyncResult<IList<GridViewRowDataItem>> asyncResult = new AsyncResult<IList<GridViewRowDataItem>>(callback, state);
            FetchDataItemsAsync(parameters, asyncResult);
            return asyncResult;
        }

        protected override IList<GridViewRowDataItem> EndFetchDataItems(IAsyncResult asyncResult)
        {
            AsyncResult<IList<GridViewRowDataItem>> result = (AsyncResult<IList<GridViewRowDataItem>>)asyncResult;
            return result.EndInvoke();
        }

        protected virtual AdmSearchPagingInfo CreateSearchPagingInfo(FetchGridDataItemsPagingInfo pagingInfo)
        {
            if (pagingInfo == null) {
                throw new ArgumentNullException("pagingInfo");
            }
            // Turns the zero-based grid window into the searcher's window. With a page size of 20
            // and only page 0 shown, FirstRowIndex is 0 and MaxRequiredRowIndex is 101, so this
            // passes 1 and 101.
            return new AdmSearchPagingInfo(pagingInfo.FirstRowIndex + 1,
                pagingInfo.MaxRequiredRowIndex - pagingInfo.FirstRowIndex,
                LoadSearchCookie());
        }

        /// <summary>
        /// Hook that runs on the raw search results before the cookie is saved and the rows are
        /// built; by default it leaves the list unchanged.
        /// </summary>
        protected virtual IList<DirectoryObjectInfo> CorrectDirectoryObjects(
            FetchGridDataItemsParams parameters, IList<DirectoryObjectInfo> directoryObjects)
        {
            return directoryObjects;
        }

        /// <summary>
        /// Builds an OR filter with one distinguishedName term for each selected row key that
        /// parses as a GUID path; all other keys are ignored.
        /// </summary>
        protected string CreateSelectedAvailableObjectsSearchFilter()
        {
            ICollection<string> selectedRowKeys = this.GridViewSelectRowColumn.SelectedRowKeys;
            StringBuilder filterBuilder = new StringBuilder();
            // The "(|" prefix is written before it is known whether any term follows; if none
            // does, the text is discarded and null is returned.
            filterBuilder.Append("(|");
            bool hasFilter = false;
            AdsPath path;
            foreach(string rowKey in selectedRowKeys) {
                if (AdsPath.TryParse(rowKey, out path)) {
                    if (path.PathType == AdsPathType.Guid) {
                        filterBuilder.Append(FilterBuilder.Create("distinguishedName", path.DN));
                        hasFilter = true;
                    }
                }
            }
            filterBuilder.Append(")");
            if (!hasFilter) {
                // A null filter makes CreateSearchFilterComplete finish with an empty row list, so
                // no search runs when nothing usable is selected.
                return null;
            }
            return filterBuilder.ToString();
        }

        private void FetchDataItemsAsync(FetchGridDataItemsParams parameters, AsyncResult<IList<GridViewRowDataItem>> asyncResult)
        {
            DirectoryObjectSearcher objectSearcher;
            if (BaseObject != null) {
                objectSearcher = new DirectoryObjectSearcher(BaseObject);
            }
            else {
                // Without a base object, the searcher starts from a null path and binds with the
                // current user's credential.
                objectSearcher = new DirectoryObjectSearcher((AdsPath)null, this.View.Context.CurrentUser.Credential);
            }
            // The callback reads this array by position (result, searcher, parameters), so the
            // order must stay the same in both places.
            this.BeginCreateSearchFilter(parameters, CreateSearchFilterComplete, new object[] {asyncResult, objectSearcher, parameters});
        }

        private void CreateSearchFilterComplete(IAsyncResult asyncResult)
        {
            object[] state = (object[])asyncResult.AsyncState;
            AsyncResult<IList<GridViewRowDataItem>> mainAsyncResult = (AsyncResult<IList<GridViewRowDataItem>>)state[0];
            DirectoryObjectSearcher objectSearcher = (DirectoryObjectSearcher)state[1];
            FetchGridDataItemsParams fetchGridDataItemsParams = (FetchGridDataItemsParams)state[2];

            try {
                objectSearcher.SearchFilter = EndCreateSearchFilter(asyncResult);
            }
            catch(Exception ex) {
                mainAsyncResult.SetAsCompleted(ex, false);
                return;
            }
            // A null or empty filter completes the fetch with zero rows and never starts a search.
            if (String.IsNullOrEmpty(objectSearcher.SearchFilter)) {
                mainAsyncResult.SetAsCompleted(new GridViewRowDataItem[0], false);
                return;
            }
            try {
                // The notifier throws OperationCanceledException when the load is canceled, or
                // when the user has left and the parameters ask for cancellation; the callers in
                // the base class treat that as a quiet finish.
                objectSearcher.CancelOperationNotifier = new CancelOperationNotifier(fetchGridDataItemsParams.CancelIfOperationLeft, this);
                objectSearcher.CacheResults = false;
                objectSearcher.SearchScope = this.SearchScope;
                objectSearcher.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
                // Paged loads ask only for the window computed from the grid and resume from the
                // saved cookie; unpaged loads read the whole result set in pages of 100.
                if (fetchGridDataItemsParams.PagingInfo != null) {
                    objectSearcher.PagingInfo = CreateSearchPagingInfo(fetchGridDataItemsParams.PagingInfo);
                }
                else {
                    objectSearcher.PageSize = 100;
                }
                if (!String.IsNullOrEmpty(fetchGridDataItemsParams.SortExpression)) {
                    objectSearcher.Sort = new AdmSortOption(fetchGridDataItemsParams.SortExpression,
                        fetchGridDataItemsParams.SortDirection == System.Web.UI.WebControls.SortDirection.Ascending
                            ? AdmSortDirection.Ascending
                            : AdmSortDirection.Descending);
                }
                // When no fields are required, the LDAP attribute list "1.1" asks the server to
                // return no attributes at all, rather than all of them.
                if (fetchGridDataItemsParams.RequiredFieldNames.Count > 0) {
                    objectSearcher.SetPropertiesToLoad(fetchGridDataItemsParams.RequiredFieldNames);
                }
                else {
                    objectSearcher.SetPropertiesToLoad(new string[] {"1.1"});
                }
                // The same state array travels on to ExecuteSearchComplete.
                objectSearcher.BeginExecuteSearch(ExecuteSearchComplete, new object[]{mainAsyncResult, objectSearcher, fetchGridDataItemsParams});
            }
            catch(Exception ex) {
                mainAsyncResult.SetAsCompleted(ex, false);
            }
        }

        private void ExecuteSearchComplete(IAsyncResult asyncResult)
        {
            object[] state = (object[])asyncResult.AsyncState;
            AsyncResult<IList<GridViewRowDataItem>> mainAsyncResult = (AsyncResult<IList<GridViewRowDataItem>>)state[0];
            DirectoryObjectSearcher objectSearcher = (DirectoryObjectSearcher)state[1];
            FetchGridDataItemsParams fetchGridDataItemsParams = (FetchGridDataItemsParams)state[2];

            IList<GridViewRowDataItem> dataItems;
            try {
                IList<DirectoryObjectInfo> discoveredRows = objectSearcher.EndExecuteSearch(asyncResult);
                discoveredRows = CorrectDirectoryObjects(fetchGridDataItemsParams, discoveredRows);
                // The cookie is saved only for paged loads, which are the only ones that read it
                // back.
                if (fetchGridDataItemsParams.PagingInfo != null) {
                    byte[] sourceCookie = objectSearcher.GetResultPagingCookie();
                    SaveSearchCookie(sourceCookie);
                }
                dataItems = ConvertDirectoryObjectsToDataItems(fetchGridDataItemsParams, discoveredRows);
            }
            catch(Exception ex) {
                mainAsyncResult.SetAsCompleted(ex, false);
                return;
            }
            // Completion runs outside the try block, so an exception thrown by the callback is not
            // turned into a second completion.
            mainAsyncResult.SetAsCompleted(dataItems, false);
        }

        /// <summary>
        /// Sets TotalRowCount from what the look-ahead window returned. With FirstRowIndex 40 and
        /// 101 objects found, the total becomes 141. An empty result sets the total to
        /// FirstRowIndex (0 on the first window, 40 here), which lets CorrectPagingInfo pull the
        /// view back.
        /// </summary>
        private static IList<GridViewRowDataItem> ConvertDirectoryObjectsToDataItems(
            FetchGridDataItemsParams parameters, IList<DirectoryObjectInfo> directoryObjects)
        {
            int count;
            if (parameters.PagingInfo == null) {
                count = directoryObjects.Count;
            }
            else {
                if (directoryObjects.Count == 0) {
                    parameters.PagingInfo.TotalRowCount =
                        parameters.PagingInfo.FirstRowIndex == 0 ? 0 : parameters.PagingInfo.FirstRowIndex;
                }
                else {
                    parameters.PagingInfo.TotalRowCount = parameters.PagingInfo.FirstRowIndex + directoryObjects.Count;
                }
                // Only RowCount rows become grid rows; the extra look-ahead objects only raise the
                // total. For example, 101 found with RowCount 20 yields 20 rows.
                count = Math.Min(directoryObjects.Count, parameters.PagingInfo.RowCount);
            }
            List<GridViewRowDataItem> dataRows = new List<GridViewRowDataItem>(count);
            for (int i = 0; i < count; ++i) {
                DirectoryObjectInfo directoryObject = directoryObjects[i];
                GridViewRowDataItem rowDataItem = new DirectoryGridViewRowDataItem(directoryObject);
                dataRows.Add(rowDataItem);
            }
            return dataRows;
        }
    }
}
