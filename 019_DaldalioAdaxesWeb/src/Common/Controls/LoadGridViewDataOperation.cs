/*
 * Loads grid data as a pending operation on a thread-pool thread. Init wraps the grid in a collect
 * view, and BeginExecute queues Execute. Execute first runs the first selected-row operation
 * marked MustBeExecuted: it fetches the selected rows, feeds them to the executor, clears the
 * selection, then reloads the grid. The reload computes a paging window and fetches through the
 * subclass's BeginFetchDataItems and EndFetchDataItems. If the total shows that the displayed
 * pages lie past the end, it narrows PagesToDisplay and fetches again before binding rows and
 * building the page bar. Every path ends in CompleteOperation, which marks the status finished and
 * completes the one result that EndExecute checks.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Apm;

namespace Daldalio.Adaxes.Web.Common.Controls
{
    public abstract class LoadGridViewDataOperation : PendingOperation
    {
        /// <summary>
        /// Set once by BeginExecute and never cleared, so each instance can run only one load.
        /// </summary>
        private AsyncResultNoResult currentAsyncResult;
        /// <summary>
        /// A collect view built from the real grid; PassChanges copies its changes back onto a
        /// grid.
        /// </summary>
        private CollectGridView view;
        private IGridViewSelectRowColumn gridViewSelectRowColumn;

        protected abstract IAsyncResult BeginFetchDataItems(FetchGridDataItemsParams parameters,
            AsyncCallback callback, object state);

        protected abstract IList<GridViewRowDataItem> EndFetchDataItems(IAsyncResult asyncResult);

        protected LoadGridViewDataOperation(PendingOperationStatus status)
            : base(status)
        {
        }

        /// <summary>
        /// Found lazily by scanning the columns; if several columns match, the last one wins. If
        /// none matches, the result is null and the columns are scanned again on each access.
        /// </summary>
        protected IGridViewSelectRowColumn GridViewSelectRowColumn
        {
            get
            {
                if (this.gridViewSelectRowColumn == null) {
                    foreach (IGridViewColumn column in this.View.Columns) {
                        IGridViewSelectRowColumn gridViewSelectRowColumn = column as IGridViewSelectRowColumn;
                        if (gridViewSelectRowColumn != null) {
                            this.gridViewSelectRowColumn = gridViewSelectRowColumn;
                        }
                    }
                }
                return this.gridViewSelectRowColumn;
            }
        }

        protected IGridView View
        {
            get {return this.view;}
        }

        /// <summary>
        /// Must be called before BeginExecute, because every later step reads View.
        /// </summary>
        public void Init(IGridView gridView)
        {
            if (gridView == null) {
                throw new ArgumentNullException("gridView");
            }
            this.view = CreateCollectView(gridView);
        }

        public IAsyncResult BeginExecute(AsyncCallback callback, object state)
        {
            // A second call throws, because the instance holds only one result slot.
            if (this.currentAsyncResult != null) {
                throw new InvalidOperationException();
            }
            this.currentAsyncResult = new AsyncResultNoResult(callback, state);
            // An uninitialized view shows only the not-initialized panel and completes at once,
            // without any fetch.
            if (!IsViewInitialized()) {
                this.View.ContentPanel.NonEmptyContentPanel.Visible = false;
                this.View.ContentPanel.EmptyContentPanel.Visible = false;
                this.View.ContentPanel.NotInitializedPanel.Visible = true;
                CompleteOperation(null);
                return this.currentAsyncResult;
            }
            this.View.ContentPanel.NotInitializedPanel.Visible = false;
            // The actual work runs on a thread-pool thread, so this returns before any data is
            // loaded.
            ThreadPoolHelper.QueueThreadPoolWorkItem(Execute, null);
            return this.currentAsyncResult;
        }

        public void EndExecute(IAsyncResult asyncResult)
        {
            // Null stands for the current result; any other object than the one BeginExecute
            // returned is rejected.
            if (asyncResult == null) {
                asyncResult = this.currentAsyncResult;
            }
            if (!object.ReferenceEquals(asyncResult, this.currentAsyncResult)) {
                throw new InvalidOperationException();
            }
            this.currentAsyncResult.EndInvoke();
        }

        public void PassChanges(IGridView gridView)
        {
            this.view.PassChanges(gridView);
        }

        protected virtual CollectGridView CreateCollectView(IGridView prototypeView)
        {
            return new CollectGridView(prototypeView);
        }

        /// <summary>
        /// Collects fields only from visible columns, dropping duplicates that differ only in case.
        /// The sort field is the first required field of the column whose name matches the sorting
        /// column, ignoring case. If no column matches, the sort field stays null, but the
        /// direction is still taken.
        /// </summary>
        protected FetchGridDataItemsParams CreateFetchGridDataItemsParams()
        {
            FetchGridDataItemsPagingInfo pagingInfo = null;
            if (this.View.AllowPaging) {
                pagingInfo = CreatePagingInfo();
            }
            UniqueItemCollection<string> requiredFieldNames = new UniqueItemCollection<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IGridViewColumn column in this.View.Columns) {
                if (column.Visible) {
                    requiredFieldNames.AddRange(column.GetRequiredFieldNames());
                }
            }
            string sortingField = null;
            System.Web.UI.WebControls.SortDirection sortingDirection = System.Web.UI.WebControls.SortDirection.Ascending;
            if (this.View.SortingOptions != null) {
                foreach (IGridViewColumn column in this.View.Columns) {
                    if (StringComparer.OrdinalIgnoreCase.Equals(this.View.SortingOptions.ColumnName, column.Name)) {
                        IList<string> sortingFieldNames = column.GetRequiredFieldNames();
                        if (sortingFieldNames.Count > 0) {
                            sortingField = sortingFieldNames[0];
                        }
                        break;
                    }
                }
                sortingDirection = this.View.SortingOptions.Direction;
            }

            return new FetchGridDataItemsParams(pagingInfo, requiredFieldNames, sortingField, sortingDirection);
        }

        /// <summary>
        /// Subclasses return false to show the not-initialized panel instead of loading.
        /// </summary>
        protected virtual bool IsViewInitialized()
        {
            return true;
        }

        /// <summary>
        /// Extra fields come first, then the fields of visible columns; duplicates that differ only
        /// in case are dropped.
        /// </summary>
        protected virtual UniqueItemCollection<string> GetRequiredFields()
        {
            UniqueItemCollection<string> requiredFieldNames = new UniqueItemCollection<string>(StringComparer.OrdinalIgnoreCase);
            requiredFieldNames.AddRange(this.View.ExtraRequiredFieldNames);
            foreach (IGridViewColumn column in this.View.Columns) {
                if (column.Visible) {
                    requiredFieldNames.AddRange(column.GetRequiredFieldNames());
                }
            }
            return requiredFieldNames;
        }

        private void Execute(object state)
        {
            try {
                IGridViewSelectedRowOperationExecutor rowOperationExecutor = null;
                IGridViewSelectedRowOperation resultAcceptingExecutorOperation = null;
                // Only the first operation marked MustBeExecuted runs during a load; any others
                // are ignored this time.
                foreach(IGridViewSelectedRowOperation rowOperation in this.View.SelectedRowOperations) {
                    if (rowOperation.MustBeExecuted) {
                        resultAcceptingExecutorOperation = rowOperation;
                        rowOperationExecutor = resultAcceptingExecutorOperation.CreateExecutor();
                        break;
                    }
                }
                if (rowOperationExecutor != null) {
                    // The previous status is kept so it can be restored after the selected rows
                    // are processed.
                    PendingOperationStatus oldStatus = this.Status;
                    this.Status = new PendingOperationStatus(false, Web.Resources.CommonStrings.LoadingSelectedObjects);
                    rowOperationExecutor.Prepare(this.View);

                    object[] state2 = new object[] {rowOperationExecutor, resultAcceptingExecutorOperation, oldStatus};
                    // Selected rows are fetched without paging or sorting, with only the fields
                    // the executor asks for. The fetch cancels on leaving unless the executor
                    // wants to continue.
                    FetchGridDataItemsParams parameters = new FetchGridDataItemsParams(rowOperationExecutor.GetRequiredFieldNames(), null, System.Web.UI.WebControls.SortDirection.Ascending);
                    parameters.FetchOnlySelectedItems = true;
                    parameters.CancelIfOperationLeft = !rowOperationExecutor.ContinueIfOperationLeft;
                    BeginFetchDataItems(parameters, FetchSelectedDataItemsComlete, state2);
                } else {
                    BeginLoadGridRows();                        
                }
            }
            catch (Exception ex) {
                CompleteOperation(ex);
            }
        }

        private void FetchSelectedDataItemsComlete(IAsyncResult asyncResult)
        {
            try {
                object[] state = (object[])asyncResult.AsyncState;
                IGridViewSelectedRowOperationExecutor rowOperationExecutor = (IGridViewSelectedRowOperationExecutor)state[0];
                IGridViewSelectedRowOperation resultAcceptingExecutorOperation = (IGridViewSelectedRowOperation)state[1];
                PendingOperationStatus oldStatus = (PendingOperationStatus)state[2];
                IList<GridViewRowDataItem> selectedDataItems = null;
                try {
                    selectedDataItems = EndFetchDataItems(asyncResult);
                }
                catch(OperationCanceledException) {
                    CompleteOperation(null);
                    return;
                }
                catch(Exception ex) {
                    string errorMessage = ExceptionHelper.FormatMessage(Web.Resources.CommonStrings.ErrorLoadSelectedObjectsTemplate, ex.Message);
                    errorMessage = FormattedMessageUtils.EnsureAccuracy(errorMessage);
                    OperationResult operationResult = new OperationResult(errorMessage, OperationResultType.Error);
                    this.View.Page.DisplayResult(operationResult);
                }

                if (selectedDataItems != null) {
                    Status = new PendingOperationStatus(false, rowOperationExecutor.StatusMessage);
                    foreach (GridViewRowDataItem dataItem in selectedDataItems) {
                        // Checked before each row; && binds tighter than ||, so leaving stops only
                        // executors that do not continue, while a cancel always stops. Stopping
                        // here skips Finish and keeps the selection.
                        if (IsLeft && !rowOperationExecutor.ContinueIfOperationLeft || Canceled) {
                            CompleteOperation(null);
                            return;
                        }
                        rowOperationExecutor.ProcessRow(dataItem);
                        if (rowOperationExecutor.StopExecuting) {
                            break;
                        }
                    }
                    // Finish shows the collected results; a non-null return value is handed back
                    // to the operation that created the executor.
                    object rowOperationResult = rowOperationExecutor.Finish();
                    if (rowOperationResult != null) {
                        resultAcceptingExecutorOperation.AcceptExecutionResult(rowOperationResult);
                    }
                    GridViewSelectRowColumn.ClearSelection();
                }
                Status = oldStatus;
                // If processing started a redirect, reloading the grid would be wasted, so the
                // operation completes here.
                if (View.Context.Response.IsRequestBeingRedirected) {
                    CompleteOperation(null);
                    return;
                }
                BeginLoadGridRows();
            }
            catch (Exception ex) {
                CompleteOperation(ex);
            }
        }

        private void BeginLoadGridRows()
        {
            FetchGridDataItemsPagingInfo pagingInfo = null;
            if (View.AllowPaging) {
                pagingInfo = CreatePagingInfo();
            }
            string sortField = null;
            System.Web.UI.WebControls.SortDirection sortDirection = System.Web.UI.WebControls.SortDirection.Ascending;
            if (View.SortingOptions != null) {
                foreach (IGridViewColumn column in View.Columns) {
                    if (StringComparer.OrdinalIgnoreCase.Equals(View.SortingOptions.ColumnName, column.Name)) {
                        IList<string> sortFieldNames = column.GetRequiredFieldNames();
                        if (sortFieldNames.Count > 0) {
                            sortField = sortFieldNames[0];
                        }
                        break;
                    }
                }
                sortDirection = View.SortingOptions.Direction;
            }
            UniqueItemCollection<string> requiredFields = GetRequiredFields();
            FetchGridDataItemsParams parameters = new FetchGridDataItemsParams(pagingInfo, requiredFields, sortField, sortDirection);
            // The main grid load is always dropped when the user leaves the page.
            parameters.CancelIfOperationLeft = true;
            BeginLoadGridRows(parameters);
        }

        private void BeginLoadGridRows(FetchGridDataItemsParams parameters)
        {
            // Checked before every fetch, including the refetch after a paging correction.
            if (IsLeft || Canceled) {
                CompleteOperation(null);
                return;
            }
            BeginFetchDataItems(parameters, FechGridDataItemsComplete, parameters);
        }

        private void FechGridDataItemsComplete(IAsyncResult asyncResult)
        {
            try {
                FetchGridDataItemsParams parameters = (FetchGridDataItemsParams)asyncResult.AsyncState;
                IList<GridViewRowDataItem> rowDataItems;
                try {
                    rowDataItems = EndFetchDataItems(asyncResult);
                }
                catch(OperationCanceledException) {
                    CompleteOperation(null);
                    return;
                }
                catch(Exception ex) {
                    this.View.ContentPanel.NonEmptyContentPanel.Visible = false;
                    this.View.ContentPanel.EmptyContentPanel.Visible = true;
                    this.View.Page.DisplayResult(OperationResult.CreateErrorOperationResult(ex, null));
                    CompleteOperation(null);
                    return;
                }
                // A non-null result means the displayed pages lay past the end; the fetch repeats
                // with the narrowed window before anything is bound.
                FetchGridDataItemsPagingInfo newPagingInfo = CorrectPagingInfo(parameters, rowDataItems);
                if (newPagingInfo != null) {
                    parameters.PagingInfo = newPagingInfo;
                    BeginLoadGridRows(parameters);
                    return;
                }
                BindDataItems(parameters, rowDataItems);
                CompleteOperation(null);
            }
            catch (Exception ex) {
                CompleteOperation(ex);
            }
        }

        /// <summary>
        /// The status is marked finished before the result completes, so anything waiting on the
        /// result sees a finished status.
        /// </summary>
        private void CompleteOperation(Exception exception)
        {
            this.Status = new PendingOperationStatus(true, null);
            this.currentAsyncResult.SetAsCompleted(exception, false);
        }

        /// <summary>
        /// Example with a page size of 20 and pages 2 to 3 shown: the first row is 40, 40 rows are
        /// shown, and the maximum row index is (3+5)*20+1 = 161. Looking four pages plus one row
        /// ahead tells the page bar whether more pages exist.
        /// </summary>
        private FetchGridDataItemsPagingInfo CreatePagingInfo()
        {
            int firstRowIndex = this.View.PagesToDisplay.FirstPageIndex * this.View.PageSize;
            int rowCount = (this.View.PagesToDisplay.LastPageIndex - this.View.PagesToDisplay.FirstPageIndex + 1) * this.View.PageSize;
            int maxRequiredRowIndex = (this.View.PagesToDisplay.LastPageIndex + 4 + 1) * this.View.PageSize + 1;
            return new FetchGridDataItemsPagingInfo(firstRowIndex, rowCount, maxRequiredRowIndex);
        }

        /// <summary>
        /// Returns null when no change is needed. Otherwise it moves PagesToDisplay back to the
        /// last page that has data and returns a new window. Example with a page size of 20: a
        /// total of 45 gives a last page index of 2, so a view showing pages 5 to 5 becomes 2 to 2.
        /// </summary>
        private FetchGridDataItemsPagingInfo CorrectPagingInfo(
            FetchGridDataItemsParams parameters, IList<GridViewRowDataItem> gridDataItems)
        {
            if (parameters.PagingInfo == null) {
                return null;
            }
            // A zero total leaves the page range alone, and the empty result is bound as it is.
            if (parameters.PagingInfo.TotalRowCount == 0) {
                return null;
            }
            int lastPageIndex = CalculateCountPagesRequiredToDisplayRows(parameters.PagingInfo.TotalRowCount) - 1;
            if (this.View.PagesToDisplay.LastPageIndex <= lastPageIndex) {
                return null;
            }
            int firstPageIndex = Math.Min(this.View.PagesToDisplay.FirstPageIndex, lastPageIndex);
            this.View.PagesToDisplay = new PageRange(firstPageIndex, lastPageIndex);
            return CreatePagingInfo();
        }

        /// <summary>
        /// Shows the empty or the filled panel, binds the rows, then decides which paging parts are
        /// visible and builds the page-bar entries.
        /// </summary>
        private void BindDataItems(
            FetchGridDataItemsParams fetchGridDataItemsParams, IList<GridViewRowDataItem> rowDataItems)
        {
            if (rowDataItems.Count == 0) {
                this.View.ContentPanel.EmptyContentPanel.Visible = true;
                this.View.ContentPanel.NonEmptyContentPanel.Visible = false;
                return;
            }
            this.View.ContentPanel.EmptyContentPanel.Visible = false;
            this.View.ContentPanel.NonEmptyContentPanel.Visible = true;

            this.View.ContentPanel.NonEmptyContentPanel.BindDataRows(rowDataItems);

            // The first entry of the offered page sizes is used as the smallest one; zero if none
            // are offered.
            int possibleMinPageSize = 0;
            if (View.ContentPanel.NonEmptyContentPanel.PagingPanel.PossiblePageSizes.Count > 0) {
                possibleMinPageSize = View.ContentPanel.NonEmptyContentPanel.PagingPanel.PossiblePageSizes[0];
            }
            // AllowPaging is tested first, which keeps PagingInfo, null when paging is off, from
            // being read. The bar is also hidden when all rows fit in the smallest page size.
            if (!this.View.AllowPaging || possibleMinPageSize >= fetchGridDataItemsParams.PagingInfo.TotalRowCount) {
                this.View.ContentPanel.NonEmptyContentPanel.PagingPanel.Visible = false;
                return;
            }
            this.View.ContentPanel.NonEmptyContentPanel.PagingPanel.Visible = true;
            // With a single page of rows, the paging panel stays visible but its page bar and
            // show-more panel are hidden.
            if (this.View.PagesToDisplay.LastPageIndex == 0 &&
                fetchGridDataItemsParams.PagingInfo.TotalRowCount <= this.View.PageSize) {
                this.View.ContentPanel.NonEmptyContentPanel.PagingPanel.PageBarPanel.Visible = false;
                this.View.ContentPanel.NonEmptyContentPanel.PagingPanel.ShowMorePanel.Visible = false;
                return;
            }
            this.View.ContentPanel.NonEmptyContentPanel.PagingPanel.PageBarPanel.Visible = true;

            // The jump size between early page links grows with the last page index: an index of
            // 250 gives floor(log10 250) = 2, so the jump is 100.
            int gapMultiplicator;
            if (this.View.PagesToDisplay.LastPageIndex == 0) {
                gapMultiplicator = 0;
            }
            else {
                gapMultiplicator = (int)Math.Floor(Math.Log10(this.View.PagesToDisplay.LastPageIndex));
            }
            // The bar lists up to four pages on each side of the last displayed page, kept at or
            // above 0 and below the known page count.
            int rangeLeftLimit = Math.Max(0, this.View.PagesToDisplay.LastPageIndex - 4);
            int rangeRightLimit;
            if (fetchGridDataItemsParams.PagingInfo.TotalRowCount == 0) {
                rangeRightLimit = 0;
            }
            else {
                int countPagesToDisplayAllRows = CalculateCountPagesRequiredToDisplayRows(fetchGridDataItemsParams.PagingInfo.TotalRowCount);
                rangeRightLimit = Math.Min(this.View.PagesToDisplay.LastPageIndex + 4, countPagesToDisplayAllRows - 1);
            }
            // The show-more panel appears only when known pages exist beyond the last displayed
            // one.
            this.View.ContentPanel.NonEmptyContentPanel.PagingPanel.ShowMorePanel.Visible = rangeRightLimit > this.View.PagesToDisplay.LastPageIndex;
            List<PageBarDataItem> dataItems = new List<PageBarDataItem>();
            int searchGap = (int)Math.Pow(10, gapMultiplicator);
            // Trace with last page 250, a range of 246 to 254 and a jump of 100: the entries are
            // 0, separator, 100, separator, 200, separator, then 246 through 254. When the jump
            // factor is 0, the loop goes straight from the first page to the start of the range.
            for (int i = 0; i <= rangeRightLimit; ) {
                dataItems.Add(new PageBarDataItem(i));
                if (i + 1 >= rangeLeftLimit) {
                    ++i;
                    continue;
                }
                dataItems.Add(PageBarDataItem.Separator);
                if (gapMultiplicator == 0 || i + searchGap > rangeLeftLimit) {
                    i = rangeLeftLimit;
                    continue;
                }
                i += searchGap;
            }
            // A trailing separator marks rows beyond the last listed page. With pages of 20, a
            // range end of 7 and a total of 161, 160 < 161 adds one.
            if ((rangeRightLimit + 1) * this.View.PageSize < fetchGridDataItemsParams.PagingInfo.TotalRowCount) {
                dataItems.Add(PageBarDataItem.Separator);
            }
            this.View.ContentPanel.NonEmptyContentPanel.PagingPanel.PageBarPanel.BindDataItems(dataItems);
        }

        /// <summary>
        /// Rounds up: 45 rows at 20 per page need 3 pages.
        /// </summary>
        private int CalculateCountPagesRequiredToDisplayRows(int totalRowCount)
        {
            return (int)Math.Ceiling((double)totalRowCount / (double)this.View.PageSize);
        }

        /// <summary>
        /// Given to the searcher. It throws OperationCanceledException when the operation is
        /// canceled, or when the user has left and cancelIfOperationLeft is true; the fetch
        /// callbacks above treat that exception as a quiet finish.
        /// </summary>
        internal class CancelOperationNotifier : ICancelOperationNotifier
        {
            private bool cancelIfOperationLeft;
            private LoadGridViewDataOperation operation;

            public CancelOperationNotifier(bool cancelIfOperationLeft, LoadGridViewDataOperation operation)
            {
                this.cancelIfOperationLeft = cancelIfOperationLeft;
                this.operation = operation;
            }

            public void EnsureNotCanceled()
            {
                if (this.operation.Canceled || this.operation.IsLeft && this.cancelIfOperationLeft) {
                    throw new OperationCanceledException();
                }
            }
        }
    }
}
