/*
 * Base executor that shares one RunspacePool among concurrent commands through a ReferenceCounter.
 * CreateRunspacePoolWrapper hands out a RunspacePoolWrapper that holds a reference for its
 * lifetime. ClearCurrentRunspacePool and SetRunspacePoolCounter detach the current counter, and
 * the pool itself is disposed only after the last wrapper still using it is released. Subclasses
 * supply CreateRunspacePool and Execute. Every access to the shared counter goes through syncRoot,
 * and after Dispose any new wrapper request throws.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Utils.Tracing;

    internal abstract class PowerShellCommandExecutor : IPowerShellCommandExecutor
    {
        /// <summary>
        /// Key under which ExecutePSCommand stores the error record's FullyQualifiedErrorId in the
        /// thrown exception's Data, so callers can identify the PowerShell error.
        /// </summary>
        protected const string FullyQualifiedErrorIdDataKey = "PS.FullyQualifiedErrorId";

        /// <summary>
        /// Null until the first pool is created, and again after ClearCurrentRunspacePool; guarded
        /// by syncRoot.
        /// </summary>
        private ReferenceCounter<RunspacePool> runspacePoolReferenceCounter;

        private readonly object syncRoot = new object();

        private bool disposed;

        private readonly ITracer tracer;

        protected PowerShellCommandExecutor(ITracer tracer)
        {
            this.tracer = tracer;
        }

        public abstract void Execute(IPowerShellCommand command);

        /// <summary>
        /// Acquires a pool reference and releases it at once. This creates the pool if none exists,
        /// so any exception from CreateRunspacePool surfaces here.
        /// </summary>
        public virtual void Test()
        {
            using (CreateRunspacePoolWrapper())
            {
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Public method has 'this' as argument.")]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected ITracer Tracer
        {
            get { return tracer; }
        }

        /// <summary>
        /// Exposed so subclasses can serialize their own work with the same lock that guards the
        /// pool counter.
        /// </summary>
        protected object SyncRoot
        {
            get { return syncRoot; }
        }

        /// <summary>
        /// Detaches the current pool. Wrappers already holding a reference keep using it, and the
        /// counter disposes the pool once they release it. Errors during disposal are swallowed.
        /// </summary>
        protected void ClearCurrentRunspacePool()
        {
            lock (syncRoot)
            {
                if (runspacePoolReferenceCounter != null)
                {
                    // Do not call Close() before Dispose() as that leads to problem with Exchange cmdlets.
                    // The first call of such a cmdlet exhausts all thread static idle sessions from the pool.
                    try
                    {
                        runspacePoolReferenceCounter.Dispose();
                    }
                    catch (Exception)
                    {
                    }

                    // Cleared even if disposal threw, so the next CreateRunspacePoolWrapper always
                    // builds a fresh pool.
                    runspacePoolReferenceCounter = null;
                }
            }
        }

        /// <summary>
        /// The fast path returns a wrapper on the existing counter while holding the lock.
        /// Otherwise the pool is created outside the lock, so a slow creation does not block other
        /// callers, and then the lock is taken again. If another thread installed a counter in the
        /// meantime, that counter is used and the finally disposes this pool.
        /// </summary>
        protected virtual RunspacePoolWrapper CreateRunspacePoolWrapper()
        {
            lock (syncRoot)
            {
                // Checked under the lock, so no wrapper is handed out once Dispose has run.
                ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

                if (runspacePoolReferenceCounter != null)
                {
                    return new RunspacePoolWrapper(runspacePoolReferenceCounter);
                }
            }

            var counterInitialized = false;
            var newPool = CreateRunspacePool();

            try
            {
                lock (syncRoot)
                {
                    // Dispose may have run while the pool was being created. Throwing here also
                    // sends the new pool to the finally for disposal.
                    ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

                    if (runspacePoolReferenceCounter == null)
                    {
                        runspacePoolReferenceCounter = new ReferenceCounter<RunspacePool>(newPool);
                        counterInitialized = true;
                    }

                    // The wrapper is built inside the lock so its AddRef happens before any
                    // ClearCurrentRunspacePool can dispose the counter. Disposal is therefore
                    // deferred instead of leaving the wrapper with a disposed pool.
                    return new RunspacePoolWrapper(runspacePoolReferenceCounter);
                }
            }
            finally
            {
                if (!counterInitialized)
                {
                    newPool.Dispose();
                }
            }
        }

        protected abstract RunspacePool CreateRunspacePool();

        /// <summary>
        /// Returns null when no pool exists yet.
        /// </summary>
        protected ReferenceCounter<RunspacePool> GetRunspacePoolCounter()
        {
            lock (syncRoot)
            {
                ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

                return runspacePoolReferenceCounter;
            }
        }

        /// <summary>
        /// Replaces the shared counter and disposes the old one, which disposes its pool at once if
        /// unused, or else after its last wrapper is released. Unlike ClearCurrentRunspacePool, an
        /// exception from that disposal propagates, and the field keeps the old counter.
        /// </summary>
        protected void SetRunspacePoolCounter(ReferenceCounter<RunspacePool> newCounter)
        {
            lock (syncRoot)
            {
                ExceptionHelper.ThrowIfObjectDisposed(disposed, GetType());

                if (runspacePoolReferenceCounter != null)
                {
                    runspacePoolReferenceCounter.Dispose();
                }

                runspacePoolReferenceCounter = newCounter;
            }
        }

        /// <summary>
        /// A second call returns early. With disposing false, the pool counter is left alone and
        /// only the flag is set. Any exception is swallowed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                lock (syncRoot)
                {
                    if (disposed)
                    {
                        return;
                    }

                    if (disposing)
                    {
                        ClearCurrentRunspacePool();
                    }

                    disposed = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Holds one reference on a shared pool counter from construction until Dispose; Execute
        /// runs commands on that pool.
        /// </summary>
        protected sealed class RunspacePoolWrapper : IDisposable
        {
            private readonly ReferenceCounter<RunspacePool> runspacePoolReferenceCounter;
            private RunspacePool runspacePool;

            public RunspacePoolWrapper(ReferenceCounter<RunspacePool> runspacePoolReferenceCounter)
            {
                this.runspacePoolReferenceCounter = runspacePoolReferenceCounter;
                // AddRef throws ObjectDisposedException if the counter's pool has already been
                // disposed.
                runspacePool = this.runspacePoolReferenceCounter.AddRef();
            }

            /// <summary>
            /// Each call decrements the counter, so each wrapper must be disposed exactly once.
            /// </summary>
            public void Dispose()
            {
                runspacePool = null;
                runspacePoolReferenceCounter.RemoveRef();
            }

            public ReferenceCounter<RunspacePool> RunspacePoolReferenceCounter
            {
                get { return runspacePoolReferenceCounter; }
            }

            /// <summary>
            /// Builds the PSCommand, runs it, passes the output to ProcessResult and then appends
            /// any warnings. When PowerShell reports an error, an exception is thrown and
            /// ProcessResult is never called.
            /// </summary>
            public void Execute(IPowerShellCommand command)
            {
                if (runspacePool == null)
                {
                    throw new ObjectDisposedException(GetType().FullName);
                }

                var psCommand = command.ToPSCommand();
                string[] warnings;
                var result = ExecutePSCommand(runspacePool, psCommand, out warnings);
                command.ProcessResult(result);

                if (warnings != null)
                {
                    command.Warnings.AddRange(warnings);
                }
            }

            /// <summary>
            /// Uses a fresh PowerShell instance on the shared pool for each command. Only the first
            /// error record is surfaced: its FullyQualifiedErrorId is copied into the exception's
            /// Data and that exception is thrown, so later errors and any output are dropped.
            /// Warnings come back as message strings, or as null when there are none.
            /// </summary>
            private static IList<PSObject> ExecutePSCommand(RunspacePool runspacePool, PSCommand psCommand, out string[] warnings)
            {
                using (var p = System.Management.Automation.PowerShell.Create())
                {
                    p.RunspacePool = runspacePool;
                    p.Commands = psCommand;

                    // Non-terminating errors do not throw from Invoke; they land in Streams.Error,
                    // which is checked next.
                    IList<PSObject> result = p.Invoke();

                    if (p.Streams.Error.Count > 0)
                    {
                        var errRecord = p.Streams.Error[0];
                        var ex = errRecord.Exception;

                        if (!string.IsNullOrEmpty(errRecord.FullyQualifiedErrorId))
                        {
                            ex.Data[FullyQualifiedErrorIdDataKey] = errRecord.FullyQualifiedErrorId;
                        }

                        throw p.Streams.Error[0].Exception;
                    }

                    if (p.Streams.Warning.Count > 0)
                    {
                        var warningsList = new List<string>(p.Streams.Warning.Count);

                        foreach (var record in p.Streams.Warning)
                        {
                            warningsList.Add(record.Message);
                        }

                        warnings = warningsList.ToArray();
                    }
                    else
                    {
                        warnings = null;
                    }

                    return result;
                }
            }
        }
    }
}
