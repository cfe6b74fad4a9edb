using System;
using System.Threading;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Apm
{
    /// <summary>
    /// Implementation of the IAsyncResult interface.
    /// </summary>
    public class AsyncResultNoResult : IAsyncResult
    {
        private const int statePending = 0;
        private const int stateCompletedSynchronously = 1;
        private const int stateCompletedAsynchronously = 2;

        private readonly AsyncCallback asyncCallback;
        private readonly object asyncState;
        /// <summary>
        /// Moves only from pending to one completed state, through Interlocked.Exchange; this is
        /// what makes completion happen at most once.
        /// </summary>
        private int completedState;
        /// <summary>
        /// A 0/1 flag, so that the event is set only once even when completion and handle creation
        /// race.
        /// </summary>
        private int eventSet;
        private ManualResetEvent asyncWaitHandle;
        private Exception exception;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncResultNoResult"/> class.
        /// </summary>
        /// <param name="asyncCallback">The async callback.</param>
        /// <param name="asyncState">The async state.</param>
        public AsyncResultNoResult(AsyncCallback asyncCallback, object asyncState)
        {
            this.asyncCallback = asyncCallback;
            this.asyncState = asyncState;
            this.completedState = statePending;
        }

        #region IAsyncResult Members

        /// <summary>
        /// Gets a user-defined object that qualifies or contains information about an asynchronous operation.
        /// </summary>
        /// <returns>
        /// A user-defined object that qualifies or contains information about an asynchronous operation.
        /// </returns>
        public object AsyncState
        {
            get { return asyncState; }
        }

        /// <summary>
        /// Gets a value indicating whether the asynchronous operation completed synchronously.
        /// </summary>
        /// <returns>true if the asynchronous operation completed synchronously; otherwise, false.</returns>
        public bool CompletedSynchronously
        {
            get { return Thread.VolatileRead(ref completedState) == stateCompletedSynchronously; }
        }

        /// <summary>
        /// Gets a value indicating whether the asynchronous operation has completed.
        /// </summary>
        /// <returns>true if the operation is complete; otherwise, false.</returns>
        public bool IsCompleted
        {
            get { return (Thread.VolatileRead(ref completedState) != statePending); }
        }

        /// <summary>
        /// Gets a <see cref="T:System.Threading.WaitHandle"/> that is used to wait for an asynchronous operation to complete.
        /// </summary>
        /// <returns>A <see cref="T:System.Threading.WaitHandle"/> that is used to wait for an asynchronous operation to complete.</returns>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                // The event is created lazily, only if someone waits. If two threads race, the
                // loser closes its own event and uses the winner's.
                if (asyncWaitHandle == null)
                {
                    ManualResetEvent doneEvent = new ManualResetEvent(false);
                    if (Interlocked.CompareExchange(ref this.asyncWaitHandle, doneEvent, null) != null)
                    {
                        doneEvent.Close();
                    }
                    else
                    {
                        // If completion already happened before the event existed, the event is
                        // set here, since SetAsCompleted would have found no handle.
                        if (IsCompleted && CallingThreadShouldSetTheEvent())
                        {
                            asyncWaitHandle.Set();
                        }
                    }
                }

                return asyncWaitHandle;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Sets the async operation as completed.
        /// </summary>
        /// <param name="exceptionArg">The exception arg.</param>
        /// <param name="completedSynchronously">if set to <c>true</c> [completed synchronously].</param>
        public void SetAsCompleted(Exception exceptionArg, bool completedSynchronously)
        {
            // Passing null for exception means no error occurred. 
            // This is the common case
            exception = exceptionArg;

            // The completedState field MUST be set prior calling the callback
            int completedStateArg = Interlocked.Exchange(ref completedState,
                    completedSynchronously ?
                    stateCompletedSynchronously :
                    stateCompletedAsynchronously);
            // A second completion throws. The state has already been overwritten by then, but a
            // completed state only ever replaces another completed state.
            if (completedStateArg != statePending)
            {
                throw new InvalidOperationException(Strings.ErrorResultCanBeSetOnce);
            }

            // If the event exists, set it 
            ManualResetEvent handle = Interlocked.CompareExchange(ref asyncWaitHandle, null, null);
            if (handle != null)
            {
                // Either this path or the lazy creation path sets the event, never both.
                if (CallingThreadShouldSetTheEvent())
                {
                    handle.Set();
                }
            }

            // If a callback method was set, call it
            if (asyncCallback != null)
            {
                // The callback runs on the completing thread after the state and event are
                // published, so it can call EndInvoke without blocking.
                asyncCallback(this);
            }
        }

        /// <summary>
        /// Ends the invoke.
        /// </summary>
        public void EndInvoke()
        {
            // This method assumes that only 1 thread calls EndInvoke for this object
            if (!IsCompleted)
            {
                // If the operation isn't done, wait for it
                AsyncWaitHandle.WaitOne();
            }

            // Operation is done: if an event was used, close it
            ManualResetEvent handle = Interlocked.Exchange<ManualResetEvent>(
                ref asyncWaitHandle, null);
            // Swapping in null makes sure the event is closed only once; a later AsyncWaitHandle
            // read would create a new event.
            if (handle != null)
            {
                handle.Close();
            }

            // Operation is done: let exception (if any) flow up
            if (exception != null)
            {
                // Rethrowing resets the original stack trace of the stored exception.
                throw exception;
            }
        }

        private bool CallingThreadShouldSetTheEvent()
        {
            return (Interlocked.Exchange(ref eventSet, 1) == 0);
        }

        #endregion
    }

    /// <summary>
    /// Implementation of the IAsyncResult interface.
    /// </summary>
    public class AsyncResult<TResult> : AsyncResultNoResult
    {
        private TResult result;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncResultNoResult"/> class.
        /// </summary>
        /// <param name="asyncCallback">The async callback.</param>
        /// <param name="asyncState">The async state.</param>
        public AsyncResult(AsyncCallback asyncCallback, object asyncState)
            : base(asyncCallback, asyncState)
        {
        }

        /// <summary>
        /// Sets the async operation as completed.
        /// </summary>
        /// <param name="resultArg">The result arg.</param>
        /// <param name="completedSynchronously">if set to <c>true</c> [completed synchronously].</param>
        public void SetAsCompleted(TResult resultArg, bool completedSynchronously)
        {
            // The result must be stored before base completion publishes the state, or a woken
            // caller could read a stale value.
            result = resultArg;

            base.SetAsCompleted(null, completedSynchronously);
        }

        /// <summary>
        /// Ends the async operation.
        /// </summary>
        /// <returns>The result of the operation.</returns>
        public new TResult EndInvoke()
        {
            base.EndInvoke();

            return result;
        }
    }
}
