/*
 * Runs at most one list view export at a time in the background and lets callers poll for its
 * outcome or cancel it. Start creates an ExportJob, whose constructor queues the export on the
 * thread pool immediately. GetResult returns null while the job runs, then returns the result or
 * rethrows the captured exception. The outer syncRoot guards the job reference, and each job locks
 * itself around its outcome fields. Cancel signals the job's token and drops the reference, so
 * GetResult throws until Start is called again.
 */
using System;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Threading;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.ListView.Export
{
	public class ListViewExportOps : IListViewExportOps
	{
		#region Fields (3) 

		private readonly IListViewDataProvider dataProvider;
		/// <summary>
		/// Null before the first Start and after Cancel; Start replaces it only when the previous
		/// job has completed.
		/// </summary>
		private ExportJob currentJob;
		private readonly object syncRoot = new object();

		#endregion Fields 

		#region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="ListViewExportOps"/> class.
        /// </summary>
        /// <param name="dataProvider">The list view data provider.</param>
        public ListViewExportOps(IListViewDataProvider dataProvider)
        {
	        this.dataProvider = dataProvider ?? throw new ArgumentNullException("dataProvider");
        }

	    #endregion Constructors 

		#region Methods (3) 

		public void Start(ListViewExportParams parameters)
        {
            if (parameters == null)
            {
	            throw new ArgumentNullException("parameters");
            }
            // The check and the assignment share one lock, so two concurrent Start calls cannot
            // both see an idle slot and launch two jobs.
            lock (this.syncRoot)
            {
                if (this.currentJob != null && !this.currentJob.IsCompleted)
                {
	                throw new InvalidOperationException(Strings.ErrorExportJobIsRunning);
                }

                this.currentJob = new ExportJob(parameters, this.dataProvider);
            }
        }

        public OperationResult GetResult()
        {
            lock (this.syncRoot)
            {
	            if (this.currentJob == null)
	            {
					throw new InvalidOperationException(Strings.ErrorExportJobNotStarted);
	            }

	            return this.currentJob.GetResult();
            }
        }

        public void Cancel()
        {
            lock (this.syncRoot)
            {
                if (this.currentJob != null)
                {
					// Cancel only signals the token; once the reference is dropped, the job's
					// outcome can no longer be read.
					this.currentJob.Cancel();
					this.currentJob = null;
                }
            }
        }

	    #endregion Methods 
        #region Nested Types (1) 

        /// <summary>
        /// Encapsulates the data and logic of a single export job.
        /// </summary>
        private class ExportJob
        {
            #region Fields (6) 

            private readonly ListViewExportParams parameters;
            private readonly IListViewDataProvider dataProvider;
            private readonly CancellationTokenSource cts;

            /// <summary>
            /// StartExport sets these under lock(this), and IsCompleted treats the job as done once
            /// either is non-null.
            /// </summary>
            private OperationResult result;
            private ExceptionDispatchInfo failure;
            /// <summary>
            /// The cultures are taken on the calling thread, so the pool thread can run the export
            /// under the same cultures.
            /// </summary>
            private readonly CultureInfo currentCulture;
            private readonly CultureInfo currentUiCulture;

            #endregion Fields 

            #region Constructors (1) 

            /// <summary>
            /// Initializes a new instance of the <see cref="ExportJob"/> class.
            /// </summary>
            /// <param name="parameters">The parameters.</param>
            /// <param name="dataProvider">The data provider.</param>
            public ExportJob(ListViewExportParams parameters, 
	            IListViewDataProvider dataProvider)
            {
	            this.parameters = parameters;
	            this.dataProvider = dataProvider;
	            this.cts = new CancellationTokenSource();
	            this.currentCulture = CultureInfo.CurrentCulture;
	            this.currentUiCulture = CultureInfo.CurrentUICulture;

                // The export starts as soon as the job is constructed; the token is passed as the
                // work item state and unboxed in StartExport.
                ThreadPool.QueueUserWorkItem(StartExport, this.cts.Token);
            }

            #endregion Constructors 

            #region Properties (1) 

		    /// <summary>
		    /// Gets a value indicating whether the export is completed.
		    /// </summary>
		    /// <value>
		    /// <c>true</c> if the export is completed; otherwise, <c>false</c>.
		    /// </value>
		    public bool IsCompleted
		    {
			    get
			    {
					lock (this)
					{
						return this.result != null || this.failure != null; 
					}
			    }
		    }

			#endregion Properties 

            #region Methods (3) 
		    // Public Methods (2) 

            /// <summary>
            /// Gets the operation result.
            /// </summary>
            public OperationResult GetResult()
            {
                lock (this)
                {
					// ExceptionDispatchInfo.Throw rethrows the provider's original exception with
					// its stack trace intact.
					if (this.failure != null)
					{
						this.failure.Throw();
					}
					return this.result;
                }
            }

            /// <summary>
            /// Cancels this instance.
            /// </summary>
            public void Cancel()
            {
				this.cts.Cancel();
            }

		    // Private Methods (1) 

            /// <summary>
            /// Starts the export.
            /// </summary>
            /// <param name="state">The cancellation token.</param>
            private async void StartExport(object state)
            {
				using (new ChangeCurrentCultureContext(currentCulture, currentUiCulture))
				{
					CancellationToken cancellationToken = (CancellationToken)state;
					OperationResult operationResult;
					try
					{
						operationResult = await this.dataProvider.ExportItemsAsync(this.parameters, cancellationToken);
					}
					catch (Exception ex)
					{
						lock (this)
						{
							this.failure = ExceptionDispatchInfo.Capture(ex);
						}
						return;
					}
					
					lock (this)
					{
						this.result = operationResult;
					}
				}
            }

		    #endregion Methods 
        }
        #endregion Nested Types 
    }
}
