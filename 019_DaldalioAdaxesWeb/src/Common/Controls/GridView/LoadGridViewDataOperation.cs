using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    /// <summary>
    /// Provides base for implementations of the operation which loads data shown in GridView.
    /// </summary>
    public abstract class LoadGridViewDataOperation : PendingOperation
    {
        #region Fields

        private AsyncResultNoResult currentAsyncResult;
        private CollectGridView view;


        private IGridViewSelectRowColumn gridViewSelectRowColumn;

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadGridViewDataOperation"/> class.
        /// </summary>
        /// <param name="status">The asynchronous operation status.</param>
        protected LoadGridViewDataOperation(PendingOperationStatus status)
            : base(status)
        {
        }


        #endregion


        #region Properties

        /// <summary>
        /// Gets the GridViewSelectRowColumn.
        /// </summary>
        protected IGridViewSelectRowColumn GridViewSelectRowColumn
        {
            get
            {
                // The first time, the columns are scanned once and the result is cached. If
                // several select columns exist, the last one wins. The value stays null when there
                // is none.
                if (gridViewSelectRowColumn == null)
                {
                    IGridViewSelectRowColumn selectRowColumn;

                    foreach (IGridViewColumn column in View.Columns)
                    {
                        selectRowColumn = column as IGridViewSelectRowColumn;
                        if (selectRowColumn != null)
                            gridViewSelectRowColumn = selectRowColumn;
                    }
                }

                return gridViewSelectRowColumn;
            }
        }


        /// <summary>
        /// Gets the associated grid view.
        /// </summary>
        protected IGridView View
        {
            get
            {
                return this.view;
            }
        }

        #endregion


        #region Abstract members

        /// <summary>
        /// When overridden in the derived class, begins the asynchronous operation of loading fetched data items.
        /// </summary>
        /// <param name="parameters">The parameters which are used to fetch grid data items.</param>
        /// <param name="callback">The asynchronous operation callback.</param>
        /// <param name="state">The asynchronous operation state.</param>
        /// <returns>
        /// The <see cref="IAsyncResult"/> object.
        /// </returns>
        protected abstract IAsyncResult BeginFetchDataItems(
            FetchGridDataItemsParams parameters, AsyncCallback callback, object state);

        /// <summary>
        /// When overridden in the dervided class, indicates the end of the asynchronous operation of loading
        /// fetched data items.
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation result.</param>
        /// <returns>
        /// The list of <see cref="GridViewRowDataItem"/> objects which represent fetched grid data items.
        /// </returns>
        protected abstract IList<GridViewRowDataItem> EndFetchDataItems(
            IAsyncResult asyncResult);


        #endregion


        #region Methods

        /// <summary>
        /// Initializes the operation.
        /// </summary>
        /// <param name="gridView">The grid view.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="gridView"/> is <see langword="null"/>.</exception>
        public void Init(IGridView gridView)
        {
            if (gridView == null)
                throw new ArgumentNullException("gridView");

            this.view = CreateCollectView(gridView);
        }


        /// <summary>
        /// Begins execution of the operation.
        /// </summary>
        /// <param name="callback">
        /// The callback method which processes the end of the asynchronous operation.
        /// This can be <see langword="null"/> if the operation is performed synchronously.
        /// </param>
        /// <param name="state">The state of the asynchronous operation or <see langword="null"/>
        /// if the operation is performed synchronously.</param>
        /// <returns>
        /// The <see cref="IAsyncResult"/> object which identifies the requested asynchronous operation.
        /// </returns>
        /// <exception cref="InvalidOperationException">Thrown if this method is called
        /// before previous asynchronous operation completed.</exception>
        public IAsyncResult BeginExecute(
            AsyncCallback callback,
            object state)
        {
            // Only one execution may be in flight per instance. The field is never reset, so each
            // instance runs only once.
            if (currentAsyncResult != null)
                throw new InvalidOperationException();

            currentAsyncResult = new AsyncResultNoResult(callback, state);


            // An uninitialized view shows the not-initialized panel and completes at once, without
            // fetching.
            if (!IsViewInitialized())
            {
                this.View.ContentPanel.NonEmptyContentPanel.Visible = false;
                this.View.ContentPanel.EmptyContentPanel.Visible = false;
                this.View.ContentPanel.NotInitializedPanel.Visible = true;
                this.CompleteOperation(null);

                return currentAsyncResult;
            }
            else
                this.View.ContentPanel.NotInitializedPanel.Visible = false;


            // The fetch runs on a thread-pool thread, and BeginExecute returns at once.
            ThreadPoolHelper.QueueThreadPoolWorkItem(new System.Threading.WaitCallback(Execute), null);


            return currentAsyncResult;
        }


        /// <summary>
        /// Processes the end of the asynchronous operation which was previously begun 
        /// with call to <see cref="BeginExecute"/>.
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation result.</param>
        /// <exception cref="InvalidOperationException">If the operation was not really began.</exception>
        public void EndExecute(IAsyncResult asyncResult)
        {
            // A null result is taken to mean the current operation.
            if (asyncResult == null)
                asyncResult = currentAsyncResult;

            if (!ReferenceEquals(asyncResult, currentAsyncResult))
                throw new InvalidOperationException();

            // Rethrows any exception passed to CompleteOperation.
            currentAsyncResult.EndInvoke();
        }


        /// <summary>
        /// Passes changes made by user to the pass changes view.
        /// </summary>
        /// <param name="gridView">The grid view, which will be updated with new user selection.</param>
        public void PassChanges(IGridView gridView)
        {
            this.view.PassChanges(gridView);
        }


        #endregion


        #region Virtual members

        /// <summary>
        /// Creates the <see cref="CollectGridView"/> which is used by this operation.
        /// </summary>
        protected virtual CollectGridView CreateCollectView(IGridView prototypeView)
        {
            return new CollectGridView(prototypeView);
        }


        /// <summary>
        /// Creates the <see cref="FetchGridDataItemsParams"/>.
        /// </summary>
        protected FetchGridDataItemsParams CreateFetchGridDataItemsParams()
        {
            FetchGridDataItemsPagingInfo pagingInfo;
            if (this.View.AllowPaging)
            {
                pagingInfo = this.CreatePagingInfo();
            }
            else
            {
                pagingInfo = null;
            }

            // collect required field names

            HashSet<string> requiredFieldNames =
                new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (IGridViewColumn column in this.View.Columns)
            {
                if (column.Visible)
                {
                    requiredFieldNames.UnionWith(column.GetRequiredFieldNames());
                }
            }

            // get sort parameters

            string sortExpression;
            SortDirection sortDirection;

            this.GetSortParameters(out sortExpression, out sortDirection);

            // initialize parameters

            return new FetchGridDataItemsParams(
                pagingInfo, requiredFieldNames, sortExpression, sortDirection);
        }


        /// <summary>
        /// Indicates whether the view is initialized to show data.
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsViewInitialized()
        {
            return true;
        }


        /// <summary>
        /// Gets the fields required to show in the view.
        /// </summary>
        protected virtual HashSet<string> GetRequiredFields()
        {
            HashSet<string> fields = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            fields.UnionWith(View.ExtraRequiredFieldNames);

            foreach (IGridViewColumn column in View.Columns)
            {
                if (column.Visible)
                {
                    fields.UnionWith(column.GetRequiredFieldNames());
                }
            }

            return fields;
        }


        #endregion


        #region Private members

        /// <summary>
        /// Executes the operation.
        /// </summary>
        private void Execute(object state)
        {
            try
            {
                IGridViewSelectedRowOperationExecutor operationExecutor = null;
                IGridViewSelectedRowOperation operation = null;

                foreach (IGridViewSelectedRowOperation op in View.SelectedRowOperations)
                {
                    // Only the first operation that must run is executed on this request.
                    if (op.MustBeExecuted)
                    {
                        operation = op;
                        operationExecutor = operation.CreateExecutor();
                        break;
                    }
                }

                if (operationExecutor != null)
                {
                    // fetch selected row operation data
                    // firstly fetch operation's data

                    PendingOperationStatus saveStatus = this.Status;

                    // The original status is kept and restored after the operation, before the
                    // grid reloads.
                    this.Status = new PendingOperationStatus(false, Strings.LoadingSelectedObjects);

                    operationExecutor.Prepare(this.View);

                    object[] completeArgs = new object[] { operationExecutor, operation, saveStatus };

                    // The selected-row fetch uses no paging and no sort, and requests only the
                    // fields the executor needs.
                    FetchGridDataItemsParams parameters = new FetchGridDataItemsParams(
                            operationExecutor.GetRequiredFieldNames(),
                            null,
                            System.Web.UI.WebControls.SortDirection.Ascending);

                    parameters.FetchOnlySelectedItems = true;
                    // Some operations must keep going even after the user leaves the page.
                    parameters.CancelIfOperationLeft = !operationExecutor.ContinueIfOperationLeft;

                    this.BeginFetchDataItems(
                        parameters,
                        this.FetchSelectedDataItemsComlete,
                        completeArgs);
                }
                else
                {
                    // otherwise start loading of grid view

                    this.BeginLoadGridRows();
                }
            }
            catch (Exception exc)
            {
                this.CompleteOperation(exc);
            }
        }


        /// <summary>
        /// Processes completion of second stage of execution of a grid view operation.
        /// </summary>
        private void FetchSelectedDataItemsComlete(
            IAsyncResult asyncResult)
        {
            try
            {
                object[] completeArgs = (object[])asyncResult.AsyncState;

                IGridViewSelectedRowOperationExecutor operationExecutor =
                    (IGridViewSelectedRowOperationExecutor)completeArgs[0];
                IGridViewSelectedRowOperation operation =
                    (IGridViewSelectedRowOperation)completeArgs[1];
                PendingOperationStatus saveStatus =
                    (PendingOperationStatus)completeArgs[2];


                IList<GridViewRowDataItem> selectedGridDataItems = null;

                try
                {
                    selectedGridDataItems = this.EndFetchDataItems(asyncResult);
                }
                catch (OperationCanceledException)
                {
                    // On cancel, the whole operation ends without reloading the grid.
                    this.CompleteOperation(null);
                    return;
                }
                catch (Exception exc)
                {
                    // Other load errors are shown to the user. Processing then continues to the
                    // grid reload with no rows to process.
                    string message = ExceptionHelper.FormatMessage(
                                    Strings.ErrorLoadSelectedObjectsTemplate,
                                    new object[] { exc.Message });

                    message = FormattedMessageUtils.EnsureAccuracy(message);

                    OperationResult result = new OperationResult(message, OperationResultType.Error);
                    this.View.Page.DisplayResult(result);
                }

                if (selectedGridDataItems != null)
                {
                    this.Status =
                        new PendingOperationStatus(false, operationExecutor.StatusMessage);

                    foreach (GridViewRowDataItem gridDataItem in selectedGridDataItems)
                    {
                        // The check runs before each row, so leaving the page or cancelling stops
                        // processing midway.
                        if ((IsLeft && !operationExecutor.ContinueIfOperationLeft)
                            || Canceled)
                        {
                            this.CompleteOperation(null);
                            return;
                        }

                        operationExecutor.ProcessRow(gridDataItem);

                        if (operationExecutor.StopExecuting)
                        {
                            break;
                        }
                    }

                    object executionResult = operationExecutor.Finish();
                    if (executionResult != null)
                    {
                        operation.AcceptExecutionResult(executionResult);
                    }

                    // Selection is cleared only after the operation ran on the fetched rows.
                    GridViewSelectRowColumn.ClearSelection();
                }

                this.Status = saveStatus;

                // If the operation redirected the response, reloading the grid would be wasted
                // work.
                if (View.Context.Response.IsRequestBeingRedirected)
                {
                    CompleteOperation(null);
                    return;
                }

                this.BeginLoadGridRows();
            }
            catch (Exception exc)
            {
                this.CompleteOperation(exc);
            }
        }


        private void BeginLoadGridRows()
        {
            FetchGridDataItemsPagingInfo pagingInfo;
            if (this.View.AllowPaging)
            {
                pagingInfo = this.CreatePagingInfo();
            }
            else
            {
                pagingInfo = null;
            }

            // get sort parameters

            string sortExpression;
            SortDirection sortDirection;

            this.GetSortParameters(out sortExpression, out sortDirection);


            HashSet<string> fieldNames = GetRequiredFields();


            FetchGridDataItemsParams parameters = new FetchGridDataItemsParams(
                pagingInfo,
                fieldNames,
                sortExpression,
                sortDirection);

            // The grid reload is always abandoned when the user leaves the page.
            parameters.CancelIfOperationLeft = true;

            BeginLoadGridRows(parameters);
        }

        private void BeginLoadGridRows(FetchGridDataItemsParams parameters)
        {
            // Checked again before each fetch, including the refetch of a corrected last page.
            if (IsLeft || Canceled)
            {
                this.CompleteOperation(null);
                return;
            }

            this.BeginFetchDataItems(parameters, this.FechGridDataItemsComplete, parameters);
        }

        private void FechGridDataItemsComplete(IAsyncResult asyncResult)
        {
            try
            {
                FetchGridDataItemsParams parameters = (FetchGridDataItemsParams)asyncResult.AsyncState;


                // EndInvoke() will define whether it is needed to scroll aside displayed data

                IList<GridViewRowDataItem> gridDataItems;

                try
                {
                    gridDataItems = this.EndFetchDataItems(asyncResult);
                }
                catch (OperationCanceledException)
                {
                    CompleteOperation(null);
                    return;
                }
                catch (Exception exc)
                {
                    // A load error shows the empty panel plus a message and completes without an
                    // exception.
                    View.ContentPanel.NonEmptyContentPanel.Visible = false;
                    View.ContentPanel.EmptyContentPanel.Visible = true;

                    View.Page.DisplayResult(
                        OperationResult.CreateErrorOperationResult(exc, null));

                    CompleteOperation(null);
                    return;
                }


                FetchGridDataItemsPagingInfo correctedParameters =
                    this.CorrectPagingInfo(parameters, gridDataItems);

                // If the requested pages lie past the end of the data, the last existing pages are
                // fetched again with corrected paging.
                if (correctedParameters != null)
                {
                    // load last page of data

                    parameters.PagingInfo = correctedParameters;
                    BeginLoadGridRows(parameters);
                }
                else
                {
                    // otherwise bind fetched data

                    this.BindDataItems(parameters, gridDataItems);
                    this.CompleteOperation(null);
                }
            }
            catch (Exception exc)
            {
                this.CompleteOperation(exc);
            }
        }


        private void CompleteOperation(Exception e)
        {
            // The status is marked finished before the result completes, so waiters see the final
            // status.
            this.Status = new PendingOperationStatus(true, null);
            currentAsyncResult.SetAsCompleted(e, false);
        }


        /// <summary>
        /// Creates the object which depicts paging information to
        /// retrieve objects for grid view.
        /// </summary>
        private FetchGridDataItemsPagingInfo CreatePagingInfo()
        {
            // Zero-based index of the first row on the first displayed page.
            int firstRowIndex = View.PagesToDisplay.FirstPageIndex * View.PageSize;
            int rowCount = (View.PagesToDisplay.LastPageIndex
                - View.PagesToDisplay.FirstPageIndex + 1) * View.PageSize;

            const int procedurePageCount = 4;
            // Reads four extra pages plus one row past the last displayed page. This lets the page
            // bar know whether more pages exist. Example: LastPageIndex 2 with PageSize 10 gives
            // (2 + 4 + 1) * 10 + 1 = 71.
            int maxRequiredRowIndex =
                ((View.PagesToDisplay.LastPageIndex + procedurePageCount + 1)
                    * View.PageSize) + 1;

            return new FetchGridDataItemsPagingInfo(
                firstRowIndex, rowCount, maxRequiredRowIndex);
        }

        /// <summary>
        /// Corrects the paging info based on loaded rows count.
        /// </summary>
        /// <param name="parameters">Last known stored paging info (that can be corrected).</param>
        /// <param name="gridDataItems">Loaded rows which corrected paging info can show.</param>
        /// <returns>A corrected paangig info. Or <c>null</c> if there is no need for correcting for paging.</returns>
        private FetchGridDataItemsPagingInfo CorrectPagingInfo(
            FetchGridDataItemsParams parameters,
            IList<GridViewRowDataItem> gridDataItems)
        {
            // check if there is need for correcting

            if (parameters.PagingInfo == null)
            {
                // if no paging information - we can display all loaded objects => we have not to correct it...
                return null;
            }

            // Zero total rows cannot be corrected, so the empty grid is bound as it is.
            if (parameters.PagingInfo.TotalRowCount == 0)
            {
                // if we have not any object to display => we can not correct paging information...
                return null;
            }

            int actualPageCount = CalculateCountPagesRequiredToDisplayRows(
                parameters.PagingInfo.TotalRowCount);

            int newLastPageIndex = actualPageCount - 1;

            // No correction is needed while the last displayed page still exists. Because the
            // check is <=, the recursion stops once paging is corrected.
            if (View.PagesToDisplay.LastPageIndex <= newLastPageIndex)
            {
                // if last page to show exists => we can not correct paging information
                return null;
            }

            // correct paging

            int newFirstPageIndex = Math.Min(
                View.PagesToDisplay.FirstPageIndex, newLastPageIndex);

            // Moves the displayed range back to the last existing page. Example: a total of 35
            // rows with PageSize 10 gives a last page index of 3.
            View.PagesToDisplay = new PageRange(newFirstPageIndex, newLastPageIndex);

            return CreatePagingInfo();
        }

        /// <summary>
        /// Binds grid data items to the user interface.
        /// </summary>
        /// <param name="rowDataItems">The list of rows (<see cref="GridViewRowDataItem"/>) which
        /// should be displayed in the grid view.</param>
        private void BindDataItems(
            FetchGridDataItemsParams fetchGridDataItemsParams,
            IList<GridViewRowDataItem> rowDataItems)
        {
            if (rowDataItems.Count == 0)
            {
                View.ContentPanel.EmptyContentPanel.Visible = true;
                View.ContentPanel.NonEmptyContentPanel.Visible = false;
                return;
            }
            else
            {
                View.ContentPanel.EmptyContentPanel.Visible = false;
                View.ContentPanel.NonEmptyContentPanel.Visible = true;
            }

            View.ContentPanel.NonEmptyContentPanel.BindDataRows(rowDataItems);

            // now fill collection of object types of all loaded rows

            DirectoryGridViewRowDataItem directoryRowDataItem;
            foreach (GridViewRowDataItem rowDataItem in rowDataItems)
            {
                directoryRowDataItem = rowDataItem as DirectoryGridViewRowDataItem;
                if (directoryRowDataItem != null)
                {
                    View.FetchedObjectTypes.Add(directoryRowDataItem.Type);
                }
            }

            // adjust operations UI
            AdjustOperationsUI();

            int firstPageSize = 0;

            if (View.ContentPanel.NonEmptyContentPanel.PagingPanel.PossiblePageSizes.Count > 0)
            {
                firstPageSize = View.ContentPanel.NonEmptyContentPanel.PagingPanel.PossiblePageSizes[0];
            }

            // When paging is off, the check stops before PagingInfo is read, since PagingInfo is
            // null in that case.
            if (!View.AllowPaging
                || firstPageSize >= fetchGridDataItemsParams.PagingInfo.TotalRowCount)
            {
                View.ContentPanel.NonEmptyContentPanel.PagingPanel.Visible = false;
                return;
            }

            View.ContentPanel.NonEmptyContentPanel.PagingPanel.Visible = true;

            // A single page of data needs no page bar or "show more" link.
            if ((View.PagesToDisplay.LastPageIndex == 0)
                && (fetchGridDataItemsParams.PagingInfo.TotalRowCount <= View.PageSize))
            {
                View.ContentPanel.NonEmptyContentPanel.PagingPanel.PageBarPanel.Visible = false;
                View.ContentPanel.NonEmptyContentPanel.PagingPanel.ShowMorePanel.Visible = false;
                return;
            }

            View.ContentPanel.NonEmptyContentPanel.PagingPanel.PageBarPanel.Visible = true;

            // here it is assumed that we in most cases will never get more than 100 rows
            // so the index of page runs 0..99 and can be displayed in two digits
            int totalNumberPlaces;
            if (View.PagesToDisplay.LastPageIndex == 0)
            {
                totalNumberPlaces = 0;
            }
            else
            {
                // Equals the number of digits minus one of the last page index. Example: 37 gives
                // 1, so the jump step is 10.
                totalNumberPlaces = (int)Math.Floor(
                    Math.Log10(View.PagesToDisplay.LastPageIndex));
            }

            const int maxPagesToDisplayBefore = 4;
            const int maxPagesToDisplayAfter = 4;

            // Pages near the current one are listed individually. Earlier pages are jumped in
            // steps of minimalStep.
            int minPageIndex = Math.Max(0,
                View.PagesToDisplay.LastPageIndex - maxPagesToDisplayBefore);

            int maxPageIndex;

            if (fetchGridDataItemsParams.PagingInfo.TotalRowCount == 0)
            {
                maxPageIndex = 0;
            }
            else
            {
                int actualPageCount = CalculateCountPagesRequiredToDisplayRows(
                    fetchGridDataItemsParams.PagingInfo.TotalRowCount);

                maxPageIndex = Math.Min(
                    View.PagesToDisplay.LastPageIndex + maxPagesToDisplayAfter,
                    actualPageCount - 1);
            }

            // "Show more" appears only when the look-ahead found pages beyond those displayed.
            View.ContentPanel.NonEmptyContentPanel.PagingPanel.ShowMorePanel.Visible =
                (maxPageIndex > View.PagesToDisplay.LastPageIndex);

            List<PageBarDataItem> pageBarDataItems = new List<PageBarDataItem>();

            int minimalStep = (int)Math.Pow(10, totalNumberPlaces);

            // Emits page 0, then either every page or jumps with separators up to minPageIndex,
            // then every page up to maxPageIndex. Example: minPageIndex 33 and step 10 give 0, 10,
            // 20, 30, then 33 onward.
            for (int i = 0; i <= maxPageIndex; )
            {
                pageBarDataItems.Add(new PageBarDataItem(i));

                if (i + 1 >= minPageIndex)
                {
                    ++i;
                }
                else
                {
                    pageBarDataItems.Add(PageBarDataItem.Separator);

                    if (((totalNumberPlaces == 0) || ((i + minimalStep) > minPageIndex)))
                    {
                        i = minPageIndex;
                    }
                    else
                    {
                        i += minimalStep;
                    }
                }
            }

            // A trailing separator means rows may exist past the last listed page.
            if (((maxPageIndex + 1) * View.PageSize)
                < fetchGridDataItemsParams.PagingInfo.TotalRowCount)
            {
                pageBarDataItems.Add(PageBarDataItem.Separator);
            }

            View.ContentPanel.NonEmptyContentPanel.PagingPanel.PageBarPanel.BindDataItems(pageBarDataItems);
        }

        /// <summary>
        /// Calculates count pages requires to display specified rows count.
        /// </summary>
        /// <param name="totalRowCount">Rows count.</param>
        private int CalculateCountPagesRequiredToDisplayRows(int totalRowCount)
        {
            // Rounds up, so 35 rows with PageSize 10 give 4 pages. A PageSize of 0 would make this
            // division by zero undefined.
            return (int)Math.Ceiling((double)totalRowCount / View.PageSize);
        }


        private void GetSortParameters(out string sortExpression, out SortDirection sortDirection)
        {
            sortExpression = null;
            sortDirection = SortDirection.Ascending;

            if (View.SortingOptions != null)
            {
                // find the field name which is associated with column name
                foreach (IGridViewColumn column in View.Columns)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(
                        View.SortingOptions.ColumnName, column.Name))
                    {
                        IList<string> columnFieldNames = column.SortFieldNames;
                        if (columnFieldNames.Count > 0)
                        {
                            // Only the first sort field of the column is used. An unknown column
                            // leaves the expression null, and direction is still taken from the
                            // options.
                            sortExpression = columnFieldNames[0];
                        }
                        break;
                    }
                }

                sortDirection = View.SortingOptions.Direction;
            }
        }

        private void AdjustOperationsUI()
        {
            // adjust selection-operations UI
            IAdmAggregateAllowedOperationsInfo op = null;

            IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(View.Context);
            IAdmAggregateAllowedOperationsProvider provider =
                service.GetAggregateAllowedOperationsProvider(View.Context);

            if (provider != null)
            {
                String[] objectTypes = null;
                // Null object types ask the provider for operations without a type restriction.
                if (View.FetchedObjectTypes.Count > 0)
                {
                    objectTypes = View.FetchedObjectTypes.ToArray();
                }

                op = provider.GetCurrentUserAllowedOperationsInfo(objectTypes);
            }


            if (View.DisplaySelectedRowOperations)
            {
                GridViewOperationAdjustUIContext c =
                    new GridViewOperationAdjustUIContext(op);

                foreach (IGridViewSelectedRowOperation rowOperation in
                    View.SelectedRowOperations)
                {
                    if (rowOperation.Visible)
                    {
                        rowOperation.AdjustUI(c);
                    }
                }
            }
        }


        #endregion


        #region Cancel operation

        /// <summary>
        /// Provides support for ICancelOperationNotifier interface.
        /// </summary>
        internal class CancelOperationNotifier : ICancelOperationNotifier
        {
            private bool cancelIfOperationLeft;
            private LoadGridViewDataOperation operation;

            public CancelOperationNotifier(bool cancelIfOperationLeft,
                LoadGridViewDataOperation operation)
            {
                this.cancelIfOperationLeft = cancelIfOperationLeft;
                this.operation = operation;
            }

            /// <summary>
            /// Checks whether it is time to stop.
            /// </summary>
            /// <exception cref="OperationCanceledException">
            /// If operation has been canceled or left when canceling is preffered on such event.
            /// </exception>
            public void EnsureNotCanceled()
            {
                // Called by the searcher during the search. The exception propagates to
                // EndFetchDataItems.
                if (operation.Canceled ||
                    operation.IsLeft && cancelIfOperationLeft)
                {
                    throw new OperationCanceledException();
                }
            }
        }


        #endregion
    }
}
