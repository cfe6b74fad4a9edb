using System;
using System.Threading;
using Daldalio.Spml2Library.Resources;

namespace Daldalio.Spml2Library.Client.Apm
{
    /// <summary>
    /// The result is written before the base completion, so a waiter woken by the base class reads
    /// the value already stored.
    /// </summary>
    public class AsyncResult<TResult> : AsyncResultNoResult
    {
        // Field set when operation completes
        private TResult result = default(TResult);

        public AsyncResult(AsyncCallback asyncCallback, Object asyncState)
            : base(asyncCallback, asyncState) { }

        public void SetAsCompleted(TResult resultArg, Boolean completedSynchronously)
        {
            // Save the asynchronous operation's result
            result = resultArg;
            // Tell the base class that the operation completed 
            // sucessfully (no exception)
            base.SetAsCompleted(null, completedSynchronously);
        }

        public new TResult EndInvoke()
        {
            base.EndInvoke(); // Wait until operation has completed 
            return result;  // Return the result (if above didn't throw)
        }
    }

    /// <summary>
    /// The completion state moves from pending to either synchronous or asynchronous exactly once.
    /// The wait handle is created only if someone asks for it.
    /// </summary>
    public class AsyncResultNoResult : IAsyncResult
    {
        // Fields set at construction which never change while 
        // operation is pending
        private readonly AsyncCallback asyncCallback;
        private readonly Object asyncState;

        // Fields set when operation completes
        private const Int32 statePending = 0;
        private const Int32 stateCompletedSynchronously = 1;
        private const Int32 stateCompletedAsynchronously = 2;
        private Int32 completedState = statePending;

        // Field that indicates whether the event has been set
        private Int32 eventSet = 0;

        // Field that is lazy created for a consumer to wait on
        private ManualResetEvent asyncWaitHandle = null;

        // Field set when operation completes
        private Exception exception = null;

        public AsyncResultNoResult(AsyncCallback asyncCallback, Object asyncState)
        {
            this.asyncCallback = asyncCallback;
            this.asyncState = asyncState;
        }

        public Boolean IsCompleted
        {
            get
            {
                return Thread.VolatileRead(ref completedState) != statePending;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                // If no event exists, create a new one
                if (asyncWaitHandle == null)
                {
                    // Two threads may both create an event here. CompareExchange keeps one, and
                    // the losing thread closes its own copy.
                    ManualResetEvent tmpEvent = new ManualResetEvent(false);

                    // If another thread created this object's event, dispose
                    // the event we just created
                    if (Interlocked.CompareExchange
                        (ref asyncWaitHandle, tmpEvent, null) != null)
                    {
                        tmpEvent.Close();
                    }
                    else
                    {
                        // This covers a completion that happened before the event existed. Without
                        // it, a waiter would block forever. The eventSet flag makes sure only one
                        // of this path and SetAsCompleted calls Set.
                        if (IsCompleted)
                        {
                            // If the operation has already completed, set the
                            // new event (for sake of any waiting threads)
                            if (CallingThreadShouldSetTheEvent())
                            {
                                asyncWaitHandle.Set();
                            }
                        }
                    }
                }
                return asyncWaitHandle;
            }
        }

        public Object AsyncState { get { return asyncState; } }

        public Boolean CompletedSynchronously
        {
            get
            {
                return Thread.VolatileRead(ref completedState) ==
                   stateCompletedSynchronously;
            }
        }

        public void SetAsCompleted(Exception exceptionArg, Boolean completedSynchronously)
        {
            // Save the asynchronous operation's exception regardless of exception value
            exception = exceptionArg;

            // Tell the CLR whether or not this operation completed synchronously
            Int32 prevState = Interlocked.Exchange(ref completedState,
                completedSynchronously ? stateCompletedSynchronously :
                   stateCompletedAsynchronously);

            // The state has already been overwritten by this point, but the exception and the
            // check still reject a second completion.
            if (prevState != statePending) // error: method was previously called
            {
                throw new InvalidOperationException(Strings.ErrorResultCanBeSetOnce);
            }

            // If the event exists, set it
            ManualResetEvent tmpEvent = Interlocked.CompareExchange(ref asyncWaitHandle, null, null);
            if (tmpEvent != null)
            {
                if (CallingThreadShouldSetTheEvent())
                {
                    tmpEvent.Set();
                }
            }

            // If a callback method was set, call it 
            if (asyncCallback != null) asyncCallback(this);
        }

        // Called by AsyncEndXxx to throw any exception or return any result.
        public void EndInvoke()
        {
            // This method assumes that only 1 thread calls EndInvoke for this object
            if (!IsCompleted)
            {
                // If the operation isn't done, wait for it
                AsyncWaitHandle.WaitOne();
            }

            // The operation is done: release the event
            ManualResetEvent tmpEvent = Interlocked.Exchange(ref asyncWaitHandle, null);
            // The event is swapped out atomically and then closed. A later read of AsyncWaitHandle
            // would create a fresh event, which is set at once because the operation has
            // completed.
            if (tmpEvent != null)
            {
                tmpEvent.Close();
            }

            // Operation is done: if an exception occurred, throw it
            if (exception != null) throw exception;
        }

        /// <summary>
        /// Returns true if the calling thread should set the event by calling
        /// this instance's SetAsCompleted method; or false if the calling thread
        /// should not access this instance after this method returns.
        /// </summary>
        private Boolean CallingThreadShouldSetTheEvent()
        {
            // Let only 1 thread set the event even if multiple threads call this method.
            return Interlocked.Exchange(ref eventSet, 1) == 0;
        }
    }
}
