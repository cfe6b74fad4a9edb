/*
 * Runs directory operations within a synchronous time budget and parks slow ones for later
 * polling. ExecuteOperationAsync races the operation against a delay of
 * ExecutionContext.SyncExecutionLimit. If the operation is still running when the delay ends, its
 * task and the initiator's SID go into storage, and the returned task faults with
 * SyncExecutionLimitExceededException carrying the storage key. GetOperationExecutionStatusAsync
 * takes that key, checks the caller against the recorded initiator, and reports either the result
 * or that the operation is still running.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Operations
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Common.Core;
    using Daldalio.Adaxes.Web.Common.Resources;
    using Daldalio.Adaxes.Web.Common.Utils;
    using Daldalio.Adaxes.Web.Common.Utils.Http;

    using ExecutionContext = Daldalio.Adaxes.Web.Common.Core.ExecutionContext;
    using Daldalio.Adaxes.Web.Core.OperationExecution;
    using Daldalio.Adaxes.Web.Core.Utils;

    public class DirectoryOperationExecutor : IDirectoryOperationExecutor
    {
        /// <summary>
        /// Upper bound, in milliseconds, passed to RandomDelay for status requests from callers
        /// without a principal SID.
        /// </summary>
        internal const int AnonymousGetStatusMaxDelayMSec = 500;

        private IDirectoryOperationExecutionStorage storage;
        private ExecutionContext executionContext;
        private IDelayer delayer;

        public DirectoryOperationExecutor(IDirectoryOperationExecutionStorage storage, ExecutionContext executionContext, IDelayer delayer)
        {
            if (storage == null) throw new ArgumentNullException(nameof(storage));
            if (executionContext == null) throw new ArgumentNullException(nameof(executionContext));
            if (delayer == null) throw new ArgumentNullException(nameof(delayer));

            this.storage = storage;
            this.executionContext = executionContext;
            this.delayer = delayer;
        }

        public Task<OperationResult> ExecuteOperationAsync(IDirectoryOperation operation)
        {
            if (operation == null) throw new ArgumentNullException(nameof(operation));

            TimeSpan syncExecutionLimit = this.executionContext.SyncExecutionLimit;
            Adsi.Sid initiatorSid = null;
            if (executionContext.Principal != null)
            {
                initiatorSid = executionContext.Principal.AccountInfo.ObjectSid;
            }

            // A zero limit turns the budget off: the caller gets the operation's own task, and no
            // storage entry is ever made.
            if (syncExecutionLimit == TimeSpan.Zero)
            {
                return operation.ExecuteAsync();
            }

            Task<OperationResult> operationExecutionTask = operation.ExecuteAsync();
            
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            // Cancelling the delay when the operation finishes ends the wait early. The
            // continuation below still runs because it is registered without options, so it also
            // fires on a canceled delay.
            operationExecutionTask.ContinueWith(x => cancellationTokenSource.Cancel());
            return Task
                .Delay(syncExecutionLimit, cancellationTokenSource.Token)
                .ContinueWith<OperationResult>(
                    x =>
                    {
                        // Example: with a 2 s limit, an operation taking 5 s lets the delay end
                        // first, so the task is stored and the returned task faults with the new
                        // key. An operation done in 1 s cancels the delay, and its result is
                        // returned at once.
                        if (!operationExecutionTask.IsCompleted)
                        {
                            OperationExecutionInfo storageValue = new OperationExecutionInfo(operationExecutionTask, initiatorSid);
                            throw new SyncExecutionLimitExceededException(this.storage.Add(storageValue));
                        }

                        if (operationExecutionTask.IsFaulted)
                        {
                            // Throwing the base exception unwraps the AggregateException, so the
                            // caller sees the original error.
                            throw operationExecutionTask.Exception.GetBaseException();
                        }

                        return operationExecutionTask.Result;
                    });
        }

        public async Task<OperationExecutionStatus> GetOperationExecutionStatusAsync(string operationExecutionId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(operationExecutionId, nameof(operationExecutionId));

            Adsi.Sid sid = null;
            if (this.executionContext.Principal != null)
            {
                sid = executionContext.Principal.AccountInfo.ObjectSid;
            }

            // Only callers without a principal SID wait; authenticated callers go straight to the
            // lookup.
            if (sid == null)
            {
                await this.delayer.RandomDelay(AnonymousGetStatusMaxDelayMSec);
            }

            OperationExecutionInfo storageValue = this.storage.Get(operationExecutionId);
            // When no initiator SID was recorded the check is skipped; otherwise the caller's SID
            // must equal it.
            if (storageValue.InitiatorSid != null && !storageValue.InitiatorSid.Equals(sid))
            {
                throw new UnauthorizedAccessException();
            }

            if (storageValue.Task.IsCompleted)
            {
                OperationResult result;
                try
                {
                    // Result on a faulted task throws AggregateException. Its first inner
                    // exception becomes an OperationResult, so a failed operation reports as
                    // completed with an error instead of failing the status call.
                    result = storageValue.Task.Result;
                }
                catch (AggregateException ex)
                {
                    // Task.Result is never expected to throw anything except AggregateException that wraps an inner exception
                    if (ex.InnerExceptions.Count == 0)
                    {
                        throw;
                    }

                    result = new OperationResult(ex.InnerExceptions[0]);
                }

                return new OperationExecutionStatus(result);
            }

            // A null result makes Completed false, which signals the operation is still running.
            return new OperationExecutionStatus(null);
        }
    }
}
