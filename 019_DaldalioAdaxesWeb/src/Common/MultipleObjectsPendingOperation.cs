using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Apm;

namespace Daldalio.Adaxes.Web.Common
{
    /// <summary>
    /// Represents a pending operation that is performed for a batch of objects.
    /// </summary>
    public abstract class MultipleObjectsPendingOperation : PendingOperation
    {
        /// <summary>
        /// One entry per target, in enumeration order; results are written into these entries
        /// during execution.
        /// </summary>
        private List<OperationInfo> operations;
        /// <summary>
        /// Wraps the caller's context so that the changes made on the worker thread can be copied
        /// back later through PassChanged.
        /// </summary>
        private CollectHttpContext context;

        private AsyncResultNoResult currentAsyncResult;
        private Exception exception;

        /// <summary>
        /// Initializes a new instance of the <see cref="MultipleObjectsPendingOperation"/> class.
        /// </summary>
        /// <param name="targetObjects">The target objects.</param>
        /// <param name="context">The context.</param>
        /// <param name="status">The initial status.</param>
        protected MultipleObjectsPendingOperation(IEnumerable targetObjects, IHttpContext context, PendingOperationStatus status)
            : base(status)
        {
            if (targetObjects == null)
            {
                throw new ArgumentNullException("targetObjects");
            }

            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Only pre-sizes the list when the count is known; any enumerable is accepted. A null
            // item makes OperationInfo throw.
            ICollection targetObjectsCollection = targetObjects as ICollection;
            if (targetObjectsCollection != null)
            {
                operations = new List<OperationInfo>(targetObjectsCollection.Count);
            }
            else
            {
                operations = new List<OperationInfo>();
            }

            foreach (object obj in targetObjects)
            {
                OperationInfo info = new OperationInfo(obj);
                operations.Add(info);
            }

            this.context = new CollectHttpContext(context);
        }

        /// <summary>
        /// Gets or sets the exception thrown by the server.
        /// </summary>
        /// <value>The exception.</value>
        protected Exception Exception
        {
            get { return exception; }
            set { exception = value; }
        }

        /// <summary>
        /// Gets the IHttpContext used by the operation.
        /// </summary>
        /// <value>The context.</value>
        public IHttpContext Context
        {
            get { return context; }
        }

        /// <summary>
        /// Asynchronously executes the operation.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        public IAsyncResult BeginExecute(AsyncCallback callback, Object state)
        {
            // The instance runs once; a second BeginExecute throws even after completion.
            if (currentAsyncResult != null)
            {
                throw new InvalidOperationException();
            }

            currentAsyncResult = new AsyncResultNoResult(callback, state);
            // The work runs on a pool thread, and the caller gets the async result at once.
            ThreadPoolHelper.QueueThreadPoolWorkItem(Execute, null);

            return currentAsyncResult;
        }

        /// <summary>
        /// Ends the execute.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        public void EndExecute(IAsyncResult asyncResult)
        {
            if (asyncResult == null)
            {
                // A null argument means the current operation; any other foreign result is
                // rejected.
                asyncResult = currentAsyncResult;
            }
            else if (!Object.ReferenceEquals(asyncResult, currentAsyncResult))
            {
                throw new InvalidOperationException();
            }

            // Blocks until done and rethrows an exception raised outside the per-object handling.
            currentAsyncResult.EndInvoke();
        }

        /// <summary>
        /// Gets the results of an operation.
        /// </summary>
        /// <returns>If the operation is complete - returns operations info. Otherwise - returns null.</returns>
        public IList<OperationInfo> GetResults()
        {
            // The list is handed out only after completion so that callers never see entries still
            // being filled.
            if(!Status.Completed)
            {
                return null;
            }

            return this.operations;
        }

        /// <summary>
        /// Copies the effects of the operation to another context.
        /// </summary>
        /// <param name="targetContext">The target context.</param>
        public void PassChanged(IHttpContext targetContext)
        {
            if (targetContext == null)
            {
                throw new ArgumentNullException("targetContext");
            }

            context.PassChanges(targetContext);
        }

        /// <summary>
        /// Executes the operation.
        /// </summary>
        protected virtual void Execute()
        {
            Stopwatch timer = new Stopwatch();

            foreach (OperationInfo operationInfo in operations)
            {
                // Cancellation is checked between objects only; the object in progress finishes,
                // and the remaining entries keep a null Result.
                if (Canceled)
                {
                    // Stop the operation.
                    return;
                }

                timer.Reset();
                timer.Start();

                OperationResult result;
                try
                {
                    result = ExecuteOperation(operationInfo);
                }
                catch (Exception ex)
                {
                    // A failure on one object becomes its error result and does not stop the rest
                    // of the batch.
                    result = OperationResult.CreateErrorOperationResult(ex, null);
                }
                finally
                {
                    // Timing is stored in finally so the elapsed time is recorded for failed
                    // objects too.
                    timer.Stop();
                    operationInfo.ElapsedTime = timer.Elapsed;
                }

                operationInfo.Result = result;
            }
        }

        #region Internal

        private void Execute(object state)
        {
            try
            {
                Execute();
            }
            catch (Exception ex)
            {
                Exception = ex;
            }

            // Status must be completed before the async result is signalled, so that a waiter
            // woken by EndExecute sees GetResults return the list.
            Status = new PendingOperationStatus(true, null);

            currentAsyncResult.SetAsCompleted(Exception, false);
        }

        #endregion

        /// <summary>
        /// Executes the operation.
        /// </summary>
        /// <param name="operationInfo">The operation to execute.</param>
        /// <returns>The result of the operation.</returns>
        protected abstract OperationResult ExecuteOperation(OperationInfo operationInfo);
    }
}
