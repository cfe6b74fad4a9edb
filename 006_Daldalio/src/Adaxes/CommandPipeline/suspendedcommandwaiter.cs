namespace Daldalio.Adaxes.CommandPipeline
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop;

    /// <summary>
    /// Intercepts a suspended command and tracks the child commands
    /// which should be complete before the suspended parent can be resumed.
    /// Calls a callback when the command completes or one of those child commands fails.
    /// </summary>
    internal sealed class SuspendedCommandWaiter : IDisposable
    {
        #region Public properties

        /// <summary>
        /// Called when a suspended command is resumed.
        /// </summary>
        public Action<AdmOperationInfo> OnComplete
        {
            get { return onComplete; }
            init { onComplete = value; }
        }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Begins intercepting a suspended command.
        /// </summary>
        public SuspendedCommandWaiter(ICommand command)
        {
            this.command = command;
            this.expectedCommandIds = new HashSet<Guid>();

            // Subscribes to a static event, so the waiter stays reachable until the result is set
            // or it is disposed.
            PipelineProcessor.CommandQuit += this.OnCommandQuit;
        }

        public void Dispose()
        {
            this.StopListening();
        }

        public AdmOperationInfo GetCommandResult()
        {
            // The result is set only after the callback has been executed,
            // and the callback may be executed asynchronously.
            return Interlocked.CompareExchange(ref commandOperationInfo, null, null)!;
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Unsubscribes first so later events cannot deliver a second result; the result becomes
        /// visible only after the callback returns.
        /// </summary>
        private void SetCommandResult(AdmOperationInfo operationInfo, bool executeCompleteAsync)
        {
            // Make sure the procedure is called only once.
            this.StopListening();

            if (executeCompleteAsync)
            {
                // Callers that are inside the pipeline event handler get the callback on a pool
                // thread, so the callback does not run inside that handler.
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    this.InvokeOnCompleted(operationInfo);

                    // Set result afted OnCompleted to preserve affected_count, object_dn datapoints.
                    Interlocked.Exchange(ref this.commandOperationInfo, operationInfo);
                });
            }
            else
            {
                this.InvokeOnCompleted(operationInfo);

                // Set result afted OnCompleted to preserve affected_count, object_dn datapoints.
                Interlocked.Exchange(ref this.commandOperationInfo, operationInfo);
            }
        }

        private void OnCommandQuit(object? sender, CommandEventArgs e)
        {
            if (e.Command.Id == this.command.Id)
            {
                if (e.Command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)
                {
                    // Recorded so a later quit of the same command can tell it was resumed after
                    // suspension and complete asynchronously.
                    Interlocked.Exchange(ref this.commandWasSuspended, 1);

                    // This command has been suspended.
                    var expectedIds = GetExpectedCommandIds(this.command.Id);

                    // Add already suspended commands (if any) to expectedCommandIds.
                    lock (this.expectedCommandIds)
                    {
                        // Replaces rather than adds, so a repeated suspension of the same command
                        // starts from the current chain of dependencies.
                        this.expectedCommandIds.Clear();
                        this.expectedCommandIds.UnionWith(expectedIds);
                    }
                }
                else
                {
                    // Command completed before NativeCoreComponent could finish its processing.
                    var operationInfo = e.Command.ToOperationInfo();

                    // Complete immediately if repeat command completed before NativeCoreComponent's PostProcessCommand executing.
                    bool executeCompleteAsync = Interlocked.CompareExchange(ref commandWasSuspended, 0, 0) != 0;
                    // Completes synchronously only when the command finished without ever being
                    // reported as suspended.
                    this.SetCommandResult(operationInfo, executeCompleteAsync);
                }
            }
            else
            {
                lock (this.expectedCommandIds)
                {
                    // Events for commands outside the tracked set are ignored; removal under the
                    // lock means each dependency is handled once.
                    if (!this.expectedCommandIds.Remove(e.Command.Id))
                    {
                        return;
                    }
                }

                if (e.Command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
                {
                    // If one of the expected commands failed, then
                    // the parent command should be signalled as faled too.
                    var operationInfo = this.command.ToOperationInfo();
                    // The parent result carries the failed dependency's log so the failure reason
                    // reaches the callback.
                    e.Command.ExecutionLog.CopyTo(operationInfo.ExecutionLog);

                    this.SetCommandResult(operationInfo, executeCompleteAsync: true);
                }
                else if (e.Command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)
                {
                    // Suspended command could be in the cache.
                    var expectedIds = GetExpectedCommandIds(e.Command.Id);

                    lock (this.expectedCommandIds)
                    {
                        // A suspended dependency is tracked again, together with the commands it
                        // waits on, so the parent keeps waiting for the whole chain.
                        this.expectedCommandIds.Add(e.Command.Id);
                        this.expectedCommandIds.UnionWith(expectedIds);
                    }
                }
            }
        }

        private void StopListening()
        {
            PipelineProcessor.CommandQuit -= this.OnCommandQuit;
        }

        /// <summary>
        /// Follows the queue's chain of expected commands until an empty Guid; returns an empty
        /// list when nothing is expected.
        /// </summary>
        private static List<Guid> GetExpectedCommandIds(Guid command)
        {
            List<Guid> result = new();
            for (var next = PipelineProcessor.CommandQueue.GetExpectedCommandId(command); next != Guid.Empty; next = PipelineProcessor.CommandQueue.GetExpectedCommandId(next))
            {
                result.Add(next);
            }

            return result;
        }

        private void InvokeOnCompleted(AdmOperationInfo operationInfo)
        {
            // Exceptions thrown by the callback are ignored.
            try
            {
                // A callback exception must not escape into the pipeline event or the thread pool,
                // and the result is still stored afterwards.
                this.OnComplete?.Invoke(operationInfo);
            }
            catch (Exception)
            {
            }
        }

        #endregion Private methods

        #region Private fields

        private readonly ICommand command;
        private readonly HashSet<Guid> expectedCommandIds;
        private int commandWasSuspended;
        private Action<AdmOperationInfo>? onComplete;
        private AdmOperationInfo? commandOperationInfo;

        #endregion Private fields
    }
}
