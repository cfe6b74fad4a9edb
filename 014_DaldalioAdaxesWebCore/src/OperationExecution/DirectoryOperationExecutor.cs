/*
 * Runs directory operations either directly within the request or, when the request state carries
 * a sync execution limit, on a thread-pool thread that the request waits on for at most that
 * limit. If the operation is still running when the limit passes, its task is put in the execution
 * storage and a SyncExecutionLimitExceededException carrying the new id is thrown; clients then
 * use that id with GetExecutionStatusAsync or DeleteAsync. Each stored record keeps the starting
 * principal's SID, and lookups reject a different caller, with anonymous lookups first delayed at
 * random. Operations built through the generic ExecuteOperationAsync run inside a cross-request
 * lifetime scope that the decorator disposes when execution ends.
 */
using Autofac;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.Core.OperationExecution
{
    [ServiceRegistration(typeof(IDirectoryOperationExecutor), ServiceRegistrationScope.PerLifetimeScope)]
    public class DirectoryOperationExecutor : IDirectoryOperationExecutor
    {
        /// <summary>
        /// Upper bound in milliseconds for the random delay applied to lookups made without a
        /// principal.
        /// </summary>
        internal const int AnonymousGetStatusMaxDelayMSec = 500;

        private readonly IDirectoryOperationExecutionStorage storage;
        private readonly HttpRequestState requestState;
        private readonly IDelayer delayer;
        private readonly ICrossRequestScopeFactory scopeFactory;

        public DirectoryOperationExecutor(IDirectoryOperationExecutionStorage storage,
            HttpRequestState requestState, IDelayer delayer, ICrossRequestScopeFactory scopeFactory)
        {
            this.storage = storage;
            this.requestState = requestState;
            this.delayer = delayer;
            this.scopeFactory = scopeFactory;
        }

        /// <summary>
        /// Builds the operation inside a new cross-request lifetime scope by resolving a
        /// Func&lt;TParams, TOperation&gt; factory there and invoking it with initParams, then
        /// reads the instance back from the scope's CrossRequestDataHolder. The instance is wrapped
        /// in a decorator that owns the scope.
        /// </summary>
        public async Task<OperationResult> ExecuteOperationAsync<TParams, TOperation>(TParams initParams,
            CancellationToken cancellationToken = default(CancellationToken))
            where TOperation : IDirectoryOperation
        {
            var cloneScope = await this.scopeFactory.CreateCrossRequestScope<TOperation>(
                this.requestState, newLifetimeScope =>
                {
                    var resolver = newLifetimeScope.Resolve<Func<TParams, TOperation>>();
                    return Task.FromResult(resolver.Invoke(initParams));
                }).ConfigureAwait(false);

            LifetimeScopeOperationDecorator operation;
            try
            {
                var operationInfoHolder = cloneScope.Resolve<CrossRequestDataHolder<TOperation>>();
                operation = new LifetimeScopeOperationDecorator(operationInfoHolder.Instance, cloneScope);
            }
            catch (Exception)
            {
                // The decorator was never created, so nothing else would dispose the scope; it is
                // disposed here before rethrowing.
                cloneScope.Dispose();
                throw;
            }

            // Cancelling the caller's token forwards to the decorator, which passes Cancel on only
            // when the wrapped operation is an ICancelableOperation.
            cancellationToken.Register(
                () =>
                {
                    operation.Cancel();
                });

            var result = await this.ExecuteOperationAsync(operation).ConfigureAwait(false);
            // Only results returned within this call are prepared here; results that finish after
            // the limit are prepared in GetExecutionStatusAsync.
            operation.PrepareResultForClient(result);

            return result;
        }

        /// <summary>
        /// Returns a status with a null result, so Completed is false, while the task runs. Once
        /// the task is done, a successful result is prepared for the client, and a faulted or
        /// cancelled task becomes an OperationResult built from its first inner exception.
        /// </summary>
        public async Task<OperationExecutionStatus> GetExecutionStatusAsync(string operationExecutionId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(operationExecutionId, "operationExecutionId");

            var executionInfo = await this.GetExecutionInfo(operationExecutionId);

            if (executionInfo.Task.IsCompleted)
            {
                OperationResult operationResult;
                try
                {
                    // Result on a faulted or cancelled task throws AggregateException, which the
                    // catch below turns into a result.
                    operationResult = executionInfo.Task.Result;

                    executionInfo.Operation.PrepareResultForClient(operationResult);
                }
                catch (AggregateException ae)
                {
                    // With no inner exception there is nothing to build a result from, so the
                    // original exception is rethrown.
                    if (ae.InnerExceptions.Count == 0)
                    {
                        throw;
                    }
                    operationResult = new OperationResult(ae.InnerExceptions[0]);
                }

                return new OperationExecutionStatus(operationResult);
            }

            return new OperationExecutionStatus(null);
        }

        /// <summary>
        /// Uses the same owner check and anonymous delay as status lookups. Operations from the
        /// generic path are always wrapped in the decorator, which implements ICancelableOperation,
        /// so the cancel branch is taken for them.
        /// </summary>
        public async Task DeleteAsync(string operationExecutionId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(operationExecutionId, "operationExecutionId");

            var executionInfo = await this.GetExecutionInfo(operationExecutionId);

            // if the operation supports cancellation - cancells it
            if (executionInfo.Operation is ICancelableOperation operationToCancel)
            {
                operationToCancel.Cancel();
            }

            // calls Remove even if the operation supports cancellation
            storage.Remove(operationExecutionId);
        }

        /// <summary>
        /// With no limit the operation runs on the caller and its task is returned directly. With a
        /// limit, a Task.Delay tied to cts races the operation: RunOperation cancels cts when the
        /// operation ends, which ends the delay early. The continuation runs whether the delay
        /// completed or was cancelled. Example: a 10 s limit and a 2 s operation end the delay at
        /// about 2 s and return the result; a 15 s operation is still running at 10 s, so it is
        /// stored and the exception with its id is thrown.
        /// </summary>
        private Task<OperationResult> ExecuteOperationAsync(IDirectoryOperation operation)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            TimeSpan? syncExecutionLimit = this.requestState.SyncExecutionLimit;
            // A null SID means the stored record has no owner, and GetExecutionInfo then skips the
            // owner check for it.
            Sid initiatorSid = null;

            if (this.requestState.Principal != null)
            {
                initiatorSid = this.requestState.Principal.AccountInfo.ObjectSid;
            }

            if (!syncExecutionLimit.HasValue)
            {
                return operation.ExecuteAsync();
            }
            else
            {
                var cts = new CancellationTokenSource();
                var operationState = new RunOperationState(operation, cts);
                // RunOperationState captures the request thread's culture and UI culture at
                // construction, before the work item is queued.
                System.Threading.ThreadPool.QueueUserWorkItem(RunOperation, operationState);

                return Task.Delay(syncExecutionLimit.Value, cts.Token)
                    .ContinueWith(
                        x =>
                        {
                            // Blocks until RunOperation has handed over a task, which covers a
                            // delay that ends before the worker thread has started.
                            var operationTask = operationState.GetOperationTask();
                            if (!operationTask.IsCompleted)
                            {
                                var executionInfo = new OperationExecutionInfo(operationTask, initiatorSid, operationState.Operation);
                                string id = storage.Add(executionInfo);
                                throw new SyncExecutionLimitExceededException(id);
                            }

                            if (operationTask.IsFaulted)
                            {
                                // The base exception is thrown rather than the AggregateException,
                                // so callers see the operation's own error.
                                throw operationTask.Exception.GetBaseException();
                            }

                            return operationTask.Result;
                        });
            }
        }

        /// <summary>
        /// Looks up a stored record for the current caller. Anonymous callers wait a random delay
        /// first. The storage throws when the id is unknown, and a record with an initiator SID is
        /// returned only to a caller whose SID equals it.
        /// </summary>
        private async Task<OperationExecutionInfo> GetExecutionInfo(string id)
        {
            Sid currentPrincipalSid = null;
            if (this.requestState.Principal != null)
            {
                currentPrincipalSid = this.requestState.Principal.AccountInfo.ObjectSid;
            }

            if (currentPrincipalSid == null)
            {
                await this.delayer.RandomDelay(AnonymousGetStatusMaxDelayMSec);
            }

            var executionInfo = this.storage.Get(id);
            if (executionInfo.InitiatorSid != null && !executionInfo.InitiatorSid.Equals(currentPrincipalSid))
            {
                throw new UnauthorizedAccessException();
            }

            return executionInfo;
        }

        /// <summary>
        /// Worker-thread entry point: starts the operation under the captured cultures and hands
        /// its task to the waiting continuation.
        /// </summary>
        private static void RunOperation(object state)
        {
            var operationState = (RunOperationState)state;

            try
            {
                using (new ChangeCurrentCultureContext(operationState.CurrentCulture, operationState.CurrentUICulture))
                {
                    var task = operationState.Operation.ExecuteAsync();
                    operationState.SetOperationTask(task);

                    // Cancelling cts on any outcome of the operation wakes the waiting delay
                    // early.
                    task.ContinueWith(x => operationState.CancellationTokenSource.Cancel());
                }
            }
            catch (Exception e)
            {
                // A synchronous throw from ExecuteAsync becomes a successfully completed task
                // holding an OperationResult for the error, so the waiter receives a result
                // instead of blocking.
                var task = Task.FromResult(new OperationResult(e));
                operationState.SetOperationTask(task);
                operationState.CancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Hand-off object between the worker thread and the continuation waiting on the delay,
        /// synchronised by locking on itself.
        /// </summary>
        private class RunOperationState
        {
            #region Private fields

            private readonly IDirectoryOperation operation;
            private readonly CancellationTokenSource cancellationTokenSource;
            private readonly CultureInfo currentCulture;
            private readonly CultureInfo currentUICulture;
            /// <summary>
            /// Written once by SetOperationTask and read under the same lock by GetOperationTask.
            /// </summary>
            private Task<OperationResult> operationTask;

            #endregion

            public RunOperationState(IDirectoryOperation operation, CancellationTokenSource cancellationTokenSource)
            {
                this.operation = operation;
                this.cancellationTokenSource = cancellationTokenSource;
                this.currentCulture = CultureInfo.CurrentCulture;
                this.currentUICulture = CultureInfo.CurrentUICulture;
            }

            #region Public properties

            public IDirectoryOperation Operation
            {
                get
                {
                    return this.operation;
                }
            }

            public CancellationTokenSource CancellationTokenSource
            {
                get
                {
                    return this.cancellationTokenSource;
                }
            }

            public CultureInfo CurrentCulture
            {
                get
                {
                    return this.currentCulture;
                }
            }

            public CultureInfo CurrentUICulture
            {
                get
                {
                    return this.currentUICulture;
                }
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Keeps only the first task handed over, then wakes every waiter blocked in
            /// GetOperationTask.
            /// </summary>
            public void SetOperationTask(Task<OperationResult> task)
            {
                lock (this)
                {
                    if (this.operationTask == null)
                    {
                        this.operationTask = task;
                    }
                    Monitor.PulseAll(this);
                }
            }

            /// <summary>
            /// Waits on the monitor only when no task is set yet; Monitor.Wait releases the lock so
            /// SetOperationTask can enter and pulse.
            /// </summary>
            public Task<OperationResult> GetOperationTask()
            {
                lock (this)
                {
                    if (this.operationTask == null)
                    {
                        Monitor.Wait(this);
                    }

                    return this.operationTask;
                }
            }
            #endregion
        }

        /// <summary>
        /// Ties a lifetime scope's life to one execution of the wrapped operation and forwards
        /// result preparation and cancellation to it.
        /// </summary>
        private class LifetimeScopeOperationDecorator : IDirectoryOperation, ICancelableOperation
        {
            private readonly IDirectoryOperation wrappee;
            private readonly ILifetimeScope scope;

            public LifetimeScopeOperationDecorator(IDirectoryOperation wrappee, ILifetimeScope scope)
            {
                this.wrappee = wrappee;
                this.scope = scope;
            }

            public async Task<OperationResult> ExecuteAsync()
            {
                // The scope is disposed when the wrapped operation completes or throws, so the
                // services it resolved live only as long as the execution.
                using (this.scope)
                {
                    return await this.wrappee.ExecuteAsync().ConfigureAwait(false);
                }
            }

            public void PrepareResultForClient(OperationResult result)
            {
                this.wrappee.PrepareResultForClient(result);
            }

            public void Cancel()
            {
                // Non-cancelable operations make Cancel a no-op.
                if (this.wrappee is ICancelableOperation cancelableOperation)
                {
                    cancelableOperation.Cancel();
                }
            }
        }
    }
}
