using System;
using System.Collections.Specialized;
using System.Threading;
using Daldalio.Adaxes.Web.Apm;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.GridView;
using Daldalio.Adaxes.Web.Configuration;

namespace Daldalio.Adaxes.Web.Common.Controls.GridView
{
    /// <summary>
    /// Base presenter for the <see cref="GridView"/> control.
    /// </summary>
    public abstract class GridViewPresenter : AuthenticatedUserPresenter<IGridView>
    {
        #region Fields

        /// <summary>
        /// Represents PendingOperationId when no pending operation exists.
        /// </summary>
        public const int NoPendingOperationId = -1;

        /// <summary>
        /// Represents the count of pages that should be shown before curent page.
        /// </summary>
        internal const int CountPagesBeforeCurrent = 4;

        /// <summary>
        /// Represents the count of pages that should be shown after curent page.
        /// </summary>
        internal const int CountPagesAfterCurrent = 4;

        /// <summary>
        /// Represents the synchronous process operation. The Thread's main process will wait slong this time. 
        /// (from MSDN: http://msdn.microsoft.com/en-us/library/aa178125.aspx)
        ///  The work item specified by workItem is queued for execution. If no threads are immediately available in the thread pool to process this item,
        /// it is placed in a queue for later execution. If all threads in the thread pool are currently busy, a new thread is added after the item waits 
        /// in the queue for approximately 500 milliseconds without being executed. (taken from MSDN: 
        /// http://msdn.microsoft.com/library/system.threading.threadpool.queueuserworkitem.aspx)
        /// In order to quarantine execution for the execution time of our operation less that 500ms we make our Thread to wait 600ms
        /// </summary>
        internal const int SyncProcessOperationTime = 600;

        /// <summary>
        /// Represents the load data operation.
        /// </summary>
        private LoadGridViewDataOperation pendingOperation;

        /// <summary>
        /// Represents the pending operation id
        /// </summary>
        private int pendingOperationId;

        #endregion Fields

        #region Constructor & Destructor

        protected GridViewPresenter(IGridView view) : base(view)
        { }

        #endregion Constructor & Destructor

        #region Private Methods&Properties

        protected abstract LoadGridViewDataOperation CreateLoadDataOperation();

        protected virtual GridViewElement ConfigElement
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the key by that values will be probably saved.
        /// </summary>
        /// <value>
        /// A <see cref="T:System.String"/> that represents the key by which the control settings will be saved.
        /// </value>
        protected virtual string PersistDataKey
        {
            get { return "Default"; }
        } 

        #endregion Private Methods&Properties

        #region IGridViewPresenter Members

        /// <summary>
        /// Loads the grid view state from the query string. <i>state</i> parameter contains 
        /// the saved query string data. If <i>forAsyncNavigating</i> parameter equals
        /// <b>true</b>, the user navigates on the grid view using ajax otherwise - normal page navigation 
        /// is used.
        /// </summary>
        /// <param name="state">
        /// The saved query string data.
        /// </param>
        /// <param name="forAsyncNavigating">
        /// <b>true</b> to load state for asynchronous postback navigation, <b>false</b> - state
        /// for the normal page navigation. 
        /// </param>
        public virtual void LoadQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            // On a normal postback the view state already holds paging and sorting, so the query
            // string is read only on first load or during Ajax navigation.
            if (View.Page.IsPostBack == false || forAsyncNavigating)
            {
                var pagesToDisplayStr = state["pagesToDisplay"];
                if (string.IsNullOrEmpty(pagesToDisplayStr) == false)
                {
                    try
                    {
                        // A malformed value is ignored and the current range is kept rather than
                        // failing the request.
                        View.PagesToDisplay = PageRange.Parse(pagesToDisplayStr);
                    }
                    catch (FormatException)
                    {
                        // Ignore.
                    }
                }
                else if (forAsyncNavigating)
                {
                    // During Ajax navigation a missing value means the first page, so the previous
                    // range must not stay in effect.
                    View.PagesToDisplay = new PageRange(0, 0);
                }

                var sortingOptions = state["sortingOptions"];
                if (string.IsNullOrEmpty(sortingOptions) == false)
                {
                    try
                    {
                        View.SortingOptions = GridViewSortOptions.Parse(sortingOptions);
                    }
                    catch (FormatException)
                    {
                        // Ignore.
                    }
                }
                else if (forAsyncNavigating)
                {
                    // A missing sort value during Ajax navigation clears sorting instead of
                    // keeping the previous order.
                    View.SortingOptions = null;
                }

                if (forAsyncNavigating)
                {
                    string pageSize = state["pageSize"];
                    if (string.IsNullOrEmpty(pageSize) == false)
                    {
                        try
                        {
                            // Page size travels only in Ajax state and is parsed with the
                            // invariant culture to match how SaveQueryStringState writes it.
                            View.PageSize = int.Parse(pageSize, System.Globalization.CultureInfo.InvariantCulture);
                            // A page size chosen through navigation becomes the user's saved
                            // default.
                            SavePageSize();
                        }
                        catch (FormatException)
                        {
                            // Ignore.
                        }
                    }
                }
            }

            if (forAsyncNavigating)
                View.Update();
        }

        /// <summary>
        /// Saves the grid view state to the query string. <i>state</i> parameter 
        /// is a collection to save the query string data. If <i>forAsyncNavigating</i> parameter equals
        /// <b>true</b>, the user navigates on the grid view using Ajax otherwise - normal page navigation 
        /// is used.
        /// </summary>
        /// <param name="state">
        /// The query string data collection.
        /// </param>
        /// <param name="forAsyncNavigating">
        /// <b>true</b> to save state for asynchronous postback navigation, <b>false</b> - state
        /// for the normal page navigation. 
        /// </param>
        public virtual void SaveQueryStringState(NameValueCollection state, bool forAsyncNavigating)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            // A hidden grid adds nothing, so its state does not take up the query string.
            if (View.Visible)
            {
                if (View.AllowPaging)
                {
                    state.Add("pagesToDisplay", View.PagesToDisplay.ToString());
                }

                if (View.SortingOptions != null)
                {
                    state.Add("sortingOptions", View.SortingOptions.ToString());
                }

                if (forAsyncNavigating)
                {
                    // Written with the invariant culture so that LoadQueryStringState can parse it
                    // back under any user culture.
                    state.Add("pageSize",
                        View.PageSize.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>
        /// Initializes control.
        /// </summary>
        public virtual void InitControl()
        {
            ConfigureControl(ConfigElement);
        }

        /// <summary>
        /// Loads control state.
        /// </summary>
        public virtual void LoadControl()
        {
            // Saved settings apply only on first load; on postbacks they would overwrite what the
            // user just changed.
            if (View.Page.IsPostBack == false)
            {
                UserUISettings settings = CurrentUserInfo.LoadUserSettings(View.Context);
                if (!string.IsNullOrEmpty(PersistDataKey))
                {
                    UserGridSettings gridSettings = settings.GetGridSettings(PersistDataKey);
                    // Zero means no page size was saved, so the configured default stays.
                    if (gridSettings.PageSize != 0)
                    {
                        View.PageSize = gridSettings.PageSize;
                    }

                    if (gridSettings.VisibleColumnNames != null)
                    {
                        // Sorting with the same ordinal comparer is required for BinarySearch
                        // below to give correct results.
                        Array.Sort(gridSettings.VisibleColumnNames, StringComparer.Ordinal);
                        // Only selective columns follow the saved list; the others keep their own
                        // visibility.
                        foreach (IGridViewColumn column in View.Columns)
                            if (column.IsSelective)
                                column.Visible =
                                    Array.BinarySearch(gridSettings.VisibleColumnNames, column.Name,
                                        StringComparer.Ordinal) >= 0;
                    }
                }
            }
        }
        
        /// <summary>
        /// Begins to load data.
        /// </summary>
        /// <param name="callback">
        /// The completion callback.
        /// </param>
        /// <param name="state">
        /// Asyncresult converted to object.
        /// </param>
        /// <returns>
        /// An <see cref="IAsyncResult"/> that references the asynchronous operation of loading the data.
        /// </returns>
        public IAsyncResult BeginLoadData(AsyncCallback callback, object state)
        {
            var result = new AsyncResultNoResult(callback, state);
            // The view carries the id of an operation kept in the manager across requests, so a
            // later request can pick up a load still running.
            pendingOperationId = View.PendingOperationId;

            // The checkings should be done only in case when 
            // the page has alread been shown for the first time -
            // Here we check the DataTable was loaded or not for the first time
            // because this code is invoked when the page is shown
            // for the first time.
            if (pendingOperationId != NoPendingOperationId)
            {
                try
                {
                    pendingOperation =
                        (LoadGridViewDataOperation) PendingOperationManager.Instance.GetOperation(pendingOperationId);

                    // Here must be condition that operation parameters (such as
                    // path and filter) are not changed. If so, then we reuse 
                    // data table
                    if (!View.WereParametersChanged)
                    {
                        // Parameters are unchanged, so the cached operation is reused and
                        // BindOperationData either binds its result or shows its progress again.
                        result.SetAsCompleted(null, true);
                        return result;
                    }

                    // Remove any saved operation from the cache when parameters are changed
                    PendingOperationManager.Instance.RemoveOperation(pendingOperationId);

                    // The old data table can be removed and  the old operation  can be left    
                    pendingOperation.Leave();
                    // Both the field and the view id are cleared so that BindOperationData
                    // registers the new operation under a new id.
                    pendingOperation = null;

                    pendingOperationId = NoPendingOperationId;
                    View.PendingOperationId = NoPendingOperationId;
                }
                catch (CacheItemNotFoundException)
                {
                    // If a data table cannot be found by the pendingOperationId
                    // then make pendingOperationId equal NO_OPERATION. 
                    // Of course, such case never happens, because the data 
                    // table cannot be removed from cache (cache settings),
                    // but assume this case for security.
                    pendingOperationId = NoPendingOperationId;
                }
            }

            // If page is being shown not for the first time
            // and the pending operation cannot be gotten from the cache
            // then the operation hasn't been created and remain NULL, so
            // no async calls should be done. 
            // The importance is to show the old data table (it may be invalid).
            if (View.Page.IsPostBack && View.MustBeUpdated == false)
            {
                result.SetAsCompleted(null, true);
                return result;
            }

            // Create new load operation. 
            pendingOperation = CreateLoadDataOperation();
            // Init is given the live view before the operation is queued to a pool thread.
            pendingOperation.Init(View);

            // The work runs on a pool thread so the request thread is not blocked while the data
            // source is queried.
            ThreadPoolHelper.QueueThreadPoolWorkItem(LoadData, result);

            return result;
        }

        /// <summary>
        /// Ends to load data.
        /// </summary>
        /// <param name="asyncResult">
        /// The async result of load data operation.
        /// </param>
        public void EndLoadData(IAsyncResult asyncResult)
        {
            var dataAsyncResult = (AsyncResultNoResult) asyncResult;
            // Rethrows any exception recorded by LoadData before the result is bound.
            dataAsyncResult.EndInvoke();

            BindOperationData();
        } 

        /// <summary>
        /// Saves the columns visibility.
        /// </summary>
        public void SaveColumnsVisibility()
        {
            // When the view does not persist data, nothing is written to the user's settings.
            if (!View.PersistData)
                return;

            UserUISettings uiSettings = CurrentUserInfo.LoadUserSettings(View.Context);
            UserGridSettings gridSettings = uiSettings.GetGridSettings(PersistDataKey);
            var columns = new System.Collections.Generic.List<string>();

            foreach (IGridViewColumn column in View.Columns)
            {
                if (column.IsSelective && column.Visible)
                {
                    columns.Add(column.Name);
                }
            }
            // Only visible selective columns are stored; LoadControl hides every selective column
            // missing from this list.
            gridSettings.VisibleColumnNames = columns.ToArray();

            SaveUISettings(uiSettings);
        }

        /// <summary>
        /// Saves the page size.
        /// </summary>
        public void SavePageSize()
        {
            if (!View.PersistData)
                return;

            var settings = CurrentUserInfo.LoadUserSettings(View.Context);
            var gridSettings = settings.GetGridSettings(PersistDataKey);
            gridSettings.PageSize = View.PageSize;

            SaveUISettings(settings);
        }

        #endregion IGridViewPresenter Members

        #region Configuration

        /// <summary>
        /// Configures the user control.
        /// </summary>
        /// <param name="configElement">
        /// The config element with data for configurations
        /// </param>
        protected virtual void ConfigureControl(GridViewElement configElement)
        {
            if (configElement != null)
            {
                View.SizeLimit = configElement.SizeLimit;
            }
            else
            {
                // Without a config element the size limit falls back to 500.
                View.SizeLimit = 500;
            }

            /*
             * Sets possible page sizes and default page size
             */
            System.Collections.Generic.IList<int> possiblePageSizes;
            // Zero means no configured default, so the view keeps its current page size.
            int defaultPageSize = 0;
            if (configElement != null)
            {
                possiblePageSizes = new System.Collections.Generic.List<int>(configElement.PossiblePageSizes);
                defaultPageSize = configElement.DefaultPageSize;
            }
            else
            {
                // Fallback page sizes used when no config element is given.
                possiblePageSizes = new[] { 10, 15, 20, 50, 100 };
            }
            foreach (int pagesize in possiblePageSizes)
            {
                View.ContentPanel.NonEmptyContentPanel.PagingPanel.PossiblePageSizes.Add(pagesize);
            }
            if (defaultPageSize != 0)
            {
                View.PageSize = defaultPageSize;
            }
        }

        #endregion Configuration

        #region Handling load data operation

        /// <summary>
        /// Loads data.
        /// </summary>
        /// <param name="state">
        /// An <see cref="AsyncResultNoResult"/> converted to <see cref="object"/> has been passed into the thread.
        /// </param>
        private void LoadData(object state)
        {
            var result = (AsyncResultNoResult) state;
            try
            {
                // The lock is taken before BeginExecute so that the completion Pulse cannot come
                // before Wait starts listening and be lost.
                lock (loadOperationSyncRoot)
                {
                    var listener = new LoadGridDataOperationCompleteListener(loadOperationSyncRoot);
                    pendingOperation.BeginExecute(listener.LoadDataComleted, null);

                    // Waits at most 600 ms. A fast load binds within this request; a slower one
                    // leaves the status not completed, and the pending panel is shown instead.
                    Monitor.Wait(loadOperationSyncRoot, SyncProcessOperationTime);
                }
                // The request continues whether the wait ended by pulse or by timeout; a timeout
                // is not an error.
                result.SetAsCompleted(null, false);
            }
            catch (Exception ex)
            {
                result.SetAsCompleted(ex, false);
            }
        }

        private readonly object loadOperationSyncRoot = new object();

        private class LoadGridDataOperationCompleteListener
        {
            private readonly object syncRoot;

            public LoadGridDataOperationCompleteListener(object syncRoot)
            {
                this.syncRoot = syncRoot;
            }

            public void LoadDataComleted(IAsyncResult asyncResult)
            {
                lock (syncRoot)
                {
                    // Wakes the request thread waiting in LoadData; the lock is required for
                    // Pulse.
                    Monitor.Pulse(syncRoot);
                }
            }
        }

        /// <summary>
        /// Binds the asynchronous load data operation result to the UI.
        /// </summary>
        private void BindOperationData()
        {
            if (pendingOperation == null)
            {
                return;
            }

            PendingOperationStatus status = pendingOperation.Status;
            // A completed operation is bound; an unfinished one is stored in the manager and the
            // progress panel is shown.
            if (status.Completed)
            {
                try
                {
                    pendingOperation.EndExecute(null);
                    pendingOperation.PassChanges(View);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // A thread abort, such as one raised by Response.Redirect, is passed on rather
                    // than reported as a load error.
                    throw;
                }
                catch (Exception exception)
                {
                    var operationResult = OperationResult.CreateErrorOperationResult(exception, null);

                    View.Page.DisplayResult(operationResult);
                    // On failure the empty panel replaces the grid and the error is shown on the
                    // page.
                    View.ContentPanel.EmptyContentPanel.Visible = true;
                    View.ContentPanel.NonEmptyContentPanel.Visible = false;
                }

                // An operation with an id was stored by an earlier request; once bound it is
                // removed, and the id is cleared so later requests start fresh.
                if (pendingOperationId != NoPendingOperationId)
                {
                    View.Update();
                    PendingOperationManager.Instance.RemoveOperation(pendingOperationId);
                    View.PendingOperationId = NoPendingOperationId;
                }

                View.ContentPanel.Visible = true;
                View.PendingPanel.Visible = false;
                return;
            }

            if (pendingOperationId == NoPendingOperationId)
            {
                // Registered only once; later requests find it by the id saved in the view.
                pendingOperationId = PendingOperationManager.Instance.AddOperation(pendingOperation);
                View.PendingOperationId = pendingOperationId;
            }
            View.PendingPanel.Visible = true;
            View.ContentPanel.Visible = false;
            View.PendingPanel.BindPendingOperationStatus(status);
        }

        #endregion Handling load data operation

        #region Helpers

        private void SaveUISettings(UserUISettings uiSettings)
        {
            try
            {
                // A COM failure while saving is shown on the page instead of ending the request.
                CurrentUserInfo.SaveUISettings(uiSettings, View.Context);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                var result = OperationResult.CreateErrorOperationResult(ex, null);
                View.Page.DisplayResult(result);
            }
        }

        #endregion Helpers
    }
}
