/*
 * Drives a grid view through a request: query-string paging and sorting, configured and per-user
 * settings, and asynchronous data loading. BeginLoadData reuses the pending operation whose id the
 * view carries, or creates one through CreateLoadDataOperation and runs it on a pool thread
 * through LoadData, which waits a bounded time for completion. EndLoadData then calls
 * BindOperationData, which copies results into the view once the operation is complete. Otherwise
 * it registers the operation with the pending operation manager and shows the pending panel, so a
 * later request can resume it by id. Column visibility and page size are saved per parent view in
 * the user's settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;

using Daldalio.Lorverio.Web.Configuration;

namespace Daldalio.Lorverio.Web.Common.Controls
{
    public abstract class GridViewPresenter : AuthenticatedUserPresenter<IGridView>
    {
        #region Public constants

        /// <summary>
        /// Specifies a null value for the pending operation identifier.
        /// </summary>
        public const int NoPendingOperationId = -1;

        #endregion

        #region Internal constants

        internal const int CountPagesBeforeCurrent = 4;
        internal const int CountPagesAfterCurrent = 4;

        /// <summary>
        /// Milliseconds LoadData waits for the completion signal; after that the request proceeds,
        /// and an unfinished operation is shown as pending.
        /// </summary>
        internal const int SyncProcessOperationTime = 600;

        #endregion

        #region Private fields

        /// <summary>
        /// Operation for this request, either fetched from the manager or newly created; LoadData
        /// runs it on a pool thread and BindOperationData reads its status.
        /// </summary>
        private LoadGridViewDataOperation pendingOperation;

        /// <summary>
        /// Manager id of pendingOperation, or NoPendingOperationId while it is not registered;
        /// BindOperationData uses it to tell a resumed operation from a new one.
        /// </summary>
        private int pendingOperationId;

        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Initializes a new instance of this class with a specified view.
        /// </summary>
        /// <param name="view">The view that this instance is controlling.</param>
        protected GridViewPresenter(IGridView view)
            : base(view)
        {
        }

        #endregion


        #region Protected methods

        /// <summary>
        /// Called when a fresh load is needed; the result is initialized with the view before it
        /// runs.
        /// </summary>
        protected abstract LoadGridViewDataOperation CreateLoadDataOperation();

        #endregion

        #region Private fields

        /// <summary>
        /// Lock and monitor object: LoadData waits on it and the completion listener pulses it.
        /// </summary>
        private readonly object loadOperationSyncRoot = new object();

        #endregion

        #region Public methods

            #region IGridViewPresenter's members

        /// <summary>
        /// Acts only on the first request; unparsable values are ignored, so the view keeps its
        /// defaults.
        /// </summary>
        public virtual void InitControl()
        {
            if (!View.Page.IsPostBack)
            {
                string pagesToDisplay = View.Context.Request.QueryString["pagesToDisplay"];
                if (!string.IsNullOrEmpty(pagesToDisplay))
                {
                    try
                    {
                        View.PagesToDisplay = PageRange.Parse(pagesToDisplay);
                    }
                    catch (FormatException)
                    {
                    }
                }

                string sortingOptions = View.Context.Request.QueryString["sortingOptions"];
                if (!string.IsNullOrEmpty(sortingOptions))
                {
                    try
                    {
                        View.SortingOptions = GridSortOptions.Parse(sortingOptions);
                    }
                    catch (FormatException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Each setting falls back from page config to the default grid settings to a built-in
        /// value, and 0 or an empty list counts as unset: a page limit of 0 with a default of 1000
        /// gives 1000, and 0 in both gives 500.
        /// </summary>
        public virtual void ConfigureControl(GridViewElement configElement)
        {
            GridViewElement defaultConfigElement = WebInterfaceSection.ReadOnlyInstance.DefaultGridSettings;
            
            if (configElement != null && configElement.SizeLimit != 0)
            {
                View.SizeLimit = configElement.SizeLimit;
            }
            else if (defaultConfigElement.SizeLimit != 0)
            {
                View.SizeLimit = defaultConfigElement.SizeLimit;
            }
            else
            {
                View.SizeLimit = 500;
            }

            IList<int> possiblePageSizes;

            if (configElement != null && configElement.PossiblePageSizes != null
                && configElement.PossiblePageSizes.Count != 0)
            {
                possiblePageSizes = configElement.PossiblePageSizes;
            }
            else if (defaultConfigElement.PossiblePageSizes != null
                && defaultConfigElement.PossiblePageSizes.Count != 0)
            {
                possiblePageSizes = defaultConfigElement.PossiblePageSizes;
            }
            else
            {
                possiblePageSizes = new int[] { 10, 15, 20, 50, 100 };
            }

            // Appends to whatever the panel already holds, so calling ConfigureControl twice would
            // list each size twice.
            foreach (int itemPageSize in possiblePageSizes)
            {
                View.ContentPanel.NonEmptyContentPanel.PagingPanel.PossiblePageSizes.Add(itemPageSize);
            }

            ConfigureGridViewColumns(configElement, defaultConfigElement);

            ConfigureGridViewOperations(configElement, defaultConfigElement);
        }

        private void ConfigureGridViewColumns(GridViewElement configElement, GridViewElement defaultConfigElement)
        {
            GridViewColumnElementCollection columns;

            // A columns section present in page config replaces the default list even when it is
            // empty; the two lists are never merged.
            if (configElement != null && configElement.Columns.ElementInformation.IsPresent)
            {
                columns = configElement.Columns;
            }
            else
            {
                columns = defaultConfigElement.Columns;
            }

            IGridViewColumn column;

            foreach (GridViewColumnElement columnInfo in columns)
            {
                // Each column type is created through its parameterless constructor and configured
                // from its element, in config order.
                column = (IGridViewColumn)Activator.CreateInstance(columnInfo.ColumnType);
                column.Configure(columnInfo);

                View.Columns.Add(column);
            }

            {
                CommaDelimitedStringCollection columnsVisible;

                // A null list in page config falls back to the default; if both are null, no
                // column is changed.
                if (configElement != null && configElement.ColumnsVisibleByDefault != null)
                {
                    columnsVisible = configElement.ColumnsVisibleByDefault;
                }
                else
                {
                    columnsVisible = defaultConfigElement.ColumnsVisibleByDefault;
                }

                {
                    HashSet<string> columnsVisibleByDefault = null;

                    if (columnsVisible != null)
                    {
                        // Names match case-insensitively here, and a match only turns a column on;
                        // other columns keep the visibility they set themselves.
                        columnsVisibleByDefault = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        foreach (string columnName in columnsVisible)
                        {
                            columnsVisibleByDefault.Add(columnName);
                        }

                        foreach (IGridViewColumn itemColumn in View.Columns)
                        {
                            if (columnsVisibleByDefault.Contains(itemColumn.Name))
                            {
                                itemColumn.Visible = true;
                            }
                        }
                    }
                }
            }
        }

        private void ConfigureGridViewOperations(GridViewElement configElement, GridViewElement defaultConfigElement)
        {

            GridViewSelectedRowOperationElementCollection operations;

            if (configElement != null && configElement.SelectedRowOperations.ElementInformation.IsPresent)
            {
                operations = configElement.SelectedRowOperations;
            }
            else
            {
                operations = defaultConfigElement.SelectedRowOperations;
            }

            IGridViewSelectedRowOperation operation;

            foreach (GridViewSelectedRowOperationElement operationInfo in operations)
            {
                operation = (IGridViewSelectedRowOperation)Activator.CreateInstance(operationInfo.OperationType);
                operation.Configure(operationInfo);

                View.SelectedRowOperations.Add(operation);
            }
        }

        /// <summary>
        /// On the first request, restores the user's page size and visible columns stored under
        /// ParentViewName; a view without a parent name keeps its configured values.
        /// </summary>
        public virtual void LoadControl()
        {
            if (!View.Page.IsPostBack)
            {
                UserUISettings uiSettings = CurrentUserInfo.LoadUserSettings(View.Context);

                if (!string.IsNullOrEmpty(View.ParentViewName))
                {
                    UserGridSettings gridSettings = uiSettings.GetGridSettings(View.ParentViewName);

                    // 0 means no page size was saved.
                    if (gridSettings.PageSize != 0)
                    {
                        View.PageSize = gridSettings.PageSize;
                    }

                    string[] visibleColumns = gridSettings.VisibleColumnNames;

                    if (visibleColumns != null)
                    {
                        // Sorted ordinally so that BinarySearch works; matching is case-sensitive,
                        // unlike the default list. Saved names Name and Email sort to Email, Name,
                        // and a selective column called name is not found and is hidden.
                        Array.Sort(visibleColumns, StringComparer.Ordinal);

                        foreach (IGridViewColumn itemColumn in View.Columns)
                        {
                            // Non-selective columns are never shown or hidden by user settings.
                            if (itemColumn.IsSelective)
                            {
                                itemColumn.Visible = Array.BinarySearch(visibleColumns, itemColumn.Name, StringComparer.Ordinal) >= 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Completes synchronously, with no pool work, when an unchanged pending operation is
        /// resumed or when a postback needs no update; otherwise it queues LoadData.
        /// </summary>
        public IAsyncResult BeginLoadData(AsyncCallback callback, object state)
        {
            var asyncResult = new Daldalio.Lorverio.Web.Apm.AsyncResultNoResult(callback, state);

            // Detect pending operation...

            pendingOperationId = View.PendingOperationId;

            if (pendingOperationId != NoPendingOperationId)
            {
                try
                {
                    pendingOperation = (LoadGridViewDataOperation)PendingOperationManager.Instance.GetOperation(pendingOperationId);

                    // Parameters unchanged: reuse the running operation and let BindOperationData
                    // check its status.
                    if (!View.WereParametersChanged)
                    {
                        asyncResult.SetAsCompleted(null, true);

                        return asyncResult;
                    }

                    // Parameters changed: the old operation is unregistered and released, and its
                    // id is cleared in both presenter and view before a new one is created.
                    PendingOperationManager.Instance.RemoveOperation(pendingOperationId);

                    pendingOperation.Leave();
                    pendingOperation = null;

                    pendingOperationId = NoPendingOperationId;
                    View.PendingOperationId = NoPendingOperationId;
                }
                catch (CacheItemNotFoundException)
                {
                    // The manager no longer has this id, so a new operation is started below
                    // unless the postback check returns first.
                    pendingOperationId = NoPendingOperationId;
                }
            }

            // Postback with no update required: nothing is loaded.
            if (View.Page.IsPostBack && !View.MustBeUpdated)
            {
                asyncResult.SetAsCompleted(null, true);

                return asyncResult;
            }

            // Creating a new pending operation...

            pendingOperation = CreateLoadDataOperation();
            // Init receives the view before the operation is queued.
            pendingOperation.Init(View);

            // The async result is passed as state so LoadData can complete it.
            Daldalio.Lorverio.Web.Apm.ThreadPoolHelper.QueueThreadPoolWorkItem(new WaitCallback(LoadData), asyncResult);

            return asyncResult;
        }

        public void EndLoadData(IAsyncResult asyncResult)
        {
            // The cast throws if the result did not come from BeginLoadData.
            var myAsyncResult = (Daldalio.Lorverio.Web.Apm.AsyncResultNoResult)asyncResult;
            myAsyncResult.EndInvoke();

            // Runs after the asynchronous part has finished, whether it completed synchronously or
            // on the pool thread.
            BindOperationData();
        }

        #region IUrlParamListProvider members

        /// <summary>
        /// Writes the same keys InitControl reads, so the generated URL restores paging and
        /// sorting; Add rejects a key that is already present (Dictionary throws
        /// ArgumentException).
        /// </summary>
        public virtual void BuildUrlParameters(IDictionary<string, string> parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            if (View.AllowPaging)
            {
                // The page range is written only when paging is allowed.
                parameters.Add("pagesToDisplay", View.PagesToDisplay.ToString());
            }

            if (View.SortingOptions != null)
            {
                parameters.Add("sortingOptions", View.SortingOptions.ToString());
            }
        }

        #endregion

            #endregion

        /// <summary>
        /// Stores the names of visible selective columns, replacing the whole saved list; does
        /// nothing when the view does not persist data.
        /// </summary>
        public void SaveColumnsVisibility()
        {
            if (!View.PersistData)
            {
                return;
            }

            UserUISettings uiSettings = CurrentUserInfo.LoadUserSettings(View.Context);

            UserGridSettings gridSettings = uiSettings.GetGridSettings(View.ParentViewName);

            List<string> visibleColumns = new List<string>();
            foreach (IGridViewColumn itemColumn in View.Columns)
            {
                if (itemColumn.IsSelective && itemColumn.Visible)
                {
                    visibleColumns.Add(itemColumn.Name);
                }
            }

            gridSettings.VisibleColumnNames = visibleColumns.ToArray();

            SaveUISettings(uiSettings);
        }

        /// <summary>
        /// Stores the current page size under ParentViewName; does nothing without PersistData.
        /// </summary>
        public void SavePageSize()
        {
            if (!View.PersistData)
            {
                return;
            }

            UserUISettings uiSettings = CurrentUserInfo.LoadUserSettings(View.Context);
            UserGridSettings gridSettings = uiSettings.GetGridSettings(View.ParentViewName);
            gridSettings.PageSize = View.PageSize;

            SaveUISettings(uiSettings);
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Runs on a pool thread and always completes the async result, passing the exception if
        /// one was thrown.
        /// </summary>
        private void LoadData(object state)
        {
            var asyncResult = (Daldalio.Lorverio.Web.Apm.AsyncResultNoResult)state;

            try
            {
                LoadGridDataOperationCompleteListener completeListener;
                lock (loadOperationSyncRoot)
                {
                    // BeginExecute is called while the lock is held, so a callback on another
                    // thread must wait for the lock until Monitor.Wait releases it, and cannot
                    // pulse before the wait starts.
                    completeListener = new LoadGridDataOperationCompleteListener(loadOperationSyncRoot);

                    pendingOperation.BeginExecute(completeListener.LoadDataComleted, null);

                    // Wait for the operation to complete.

                    Monitor.Wait(loadOperationSyncRoot, SyncProcessOperationTime);
                }

                // Completes whether the pulse arrived or the 600 ms wait timed out;
                // BindOperationData tells the two cases apart from the operation's status.
                asyncResult.SetAsCompleted(null, false);
            }
            catch (Exception ex)
            {
                asyncResult.SetAsCompleted(ex, false);
            }
        }

        /// <summary>
        /// Either binds a finished operation's result into the view or parks an unfinished one in
        /// the manager.
        /// </summary>
        private void BindOperationData()
        {
            if (pendingOperation == null)
            {
                return;
            }

            var pendingOperationStatus = pendingOperation.Status;

            if (pendingOperationStatus.Completed)
            {
                try
                {
                    // Retrieve the execution result

                    pendingOperation.EndExecute(null);

                    // Copies the operation's results into the view.
                    pendingOperation.PassChanges(View);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // Thread aborts are rethrown rather than shown as errors.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is displayed, and the grid shows its empty panel.
                    OperationResult result =
                            OperationResult.CreateErrorOperationResult(ex, null);
                    View.Page.DisplayResult(result);

                    View.ContentPanel.EmptyContentPanel.Visible = true;
                    View.ContentPanel.NonEmptyContentPanel.Visible = false;
                }

                // A resumed operation was registered earlier, so the view is updated and the id is
                // removed from both manager and view.
                if (pendingOperationId != NoPendingOperationId)
                {
                    View.Update();

                    // Remove completed operation.

                    PendingOperationManager.Instance.RemoveOperation(pendingOperationId);
                    View.PendingOperationId = NoPendingOperationId;
                }

                // Completed: content shown, pending panel hidden.
                View.ContentPanel.Visible = true;
                View.PendingPanel.Visible = false;
                return;
            }

            // Not completed yet

            // Adding a new pending operation...

            if (pendingOperationId == NoPendingOperationId)
            {
                // Registered only once; a resumed operation keeps its existing id.
                pendingOperationId = PendingOperationManager.Instance.AddOperation(pendingOperation);
                View.PendingOperationId = pendingOperationId;
            }

            // Not completed: the pending panel with the status replaces the content, and the id
            // stored in the view lets the next request resume the operation.
            View.PendingPanel.Visible = true;
            View.ContentPanel.Visible = false;
            View.PendingPanel.BindPendingOperationStatus(pendingOperationStatus);
        }

        /// <summary>
        /// COM errors from saving are shown on the page instead of failing the request; other
        /// exceptions propagate.
        /// </summary>
        private void SaveUISettings(UserUISettings uiSettings)
        {
            try
            {
                CurrentUserInfo.SaveUISettings(uiSettings, View.Context);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                OperationResult result =
                        OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
            }
        }

        #endregion


            #region Private type LoadGridDataOperationCompleteListener

        /// <summary>
        /// Callback target that wakes LoadData when the operation completes.
        /// </summary>
        private class LoadGridDataOperationCompleteListener
        {
            #region Private fields

            private readonly object syncRoot;

            #endregion

            #region Constructors

            public LoadGridDataOperationCompleteListener(object syncRoot)
            {
                this.syncRoot = syncRoot;
            }

            #endregion

            /// <summary>
            /// Takes the lock before pulsing, as Monitor requires; if LoadData has already timed
            /// out and left, the pulse has no waiter and has no effect.
            /// </summary>
            public void LoadDataComleted(IAsyncResult asyncResult)
            {
                lock (syncRoot)
                {
                    Monitor.Pulse(syncRoot);
                }
            }
        }

        #endregion
    }
}
