using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Utils;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

/// <summary>
/// This is a base class that implements properly some basic functionality such as creates and manages livetime
/// of PowerShell command executors, and uses it a cache.
/// </summary>
/// <remarks>
/// Public methods of this class are thread-safe.
/// </remarks>
internal abstract class PowerShellCommandExecutorFactoryBase : IPowerShellCommandExecutorFactory, IDisposable
{
    /// <summary>
    /// Represents a reference counter for the executor with the associated parameters.
    /// </summary>
    protected sealed class ExecutorReferenceCounter : ReferenceCounter<IPowerShellCommandExecutor>
    {
        private readonly PSCommandExecutorParams parameters;

        public ExecutorReferenceCounter(IPowerShellCommandExecutor targetObject, PSCommandExecutorParams parameters)
            : base(targetObject)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// Gets the executor's parameters.
        /// </summary>
        public PSCommandExecutorParams Parameters => parameters;
    }

    /// <summary>
    /// Implements a task of cleanup idle executors.
    /// </summary>
    private class CleanupExecutorsTask : Task
    {
        private readonly PowerShellCommandExecutorFactoryBase owner;
        private readonly TimeSpan cleanupIdleExecutorsTimeout;

        public CleanupExecutorsTask(PowerShellCommandExecutorFactoryBase owner, TimeSpan cleanupIdleExecutorsTimeout)
        {
            this.owner = owner;
            this.cleanupIdleExecutorsTimeout = cleanupIdleExecutorsTimeout;
        }

        public override TaskExecutionMode ExecutionMode => TaskExecutionMode.ThreadPool;

        /// <summary>
        /// Runs under the factory lock so that it never races with lookups. Disposal here releases
        /// the cache's reference. Keys are removed after the loop, since changing the dictionary
        /// while enumerating it would throw.
        /// </summary>
        public override void Execute()
        {
            lock (owner.syncRoot)
            {
                var obsolete = new List<PSCommandExecutorId>();
                foreach (KeyValuePair<PSCommandExecutorId, ExecutorReferenceCounter> executor in owner.executors)
                {
                    if (executor.Value.IdleTime > cleanupIdleExecutorsTimeout)
                    {
                        obsolete.Add(executor.Key);
                        executor.Value.Dispose();
                    }
                }
                foreach (PSCommandExecutorId id in obsolete)
                {
                    owner.executors.Remove(id);
                }
            }
        }

        private const string TaskName = "CleanupExecutorsTask";

        public override string ToString() => TaskName;
    }

    /// <summary>
    /// Represents different variants of the executor cache usage.
    /// </summary>
    [Flags]
    protected enum CreateExecutorOptions
    {
        /// <summary>
        /// Regular case, try to find an executor in the cache, and create a new one if there is no.
        /// </summary>
        None = 0,

        /// <summary>
        /// Ignore the cache and always create new executors.
        /// </summary>
        IgnoreCache = 1,

        /// <summary>
        /// Use the cache. Returns <see langword="null"/> if executor not found in the cache.
        /// </summary>
        UseCacheOnly = 2,
    }

    // Default value of the CleanupIdlExecutorsInterval configuration parameter.
    protected static readonly TimeSpan CleanupIdlExecutorsIntervalDefault = TimeSpan.FromMinutes(5);

    // Default value of the CleanupIdleExecutorsTimeout configuration parameter.
    protected static readonly TimeSpan CleanupIdleExecutorsTimeoutDefault = TimeSpan.FromMinutes(10);

    // The factory dispose flag.
    private bool disposed;

    // Executors cache.
    // It significantly reduces an initialization time.
    private readonly Dictionary<PSCommandExecutorId, ExecutorReferenceCounter> executors =
        new Dictionary<PSCommandExecutorId, ExecutorReferenceCounter>();

    // Synchronizes access to the executor cache.
    private readonly object syncRoot = new object();

    // Handles cleanup idle executors.
    private readonly CleanupExecutorsTask cleanupExecutorsTask;

    /// <summary>
    /// Initialize a new instance of the <see cref="PowerShellCommandExecutorFactoryBase"/> class.
    /// </summary>
    /// <param name="cleanupIdlExecutorsInterval">The interval of running the task of cleanup idle executors.</param>
    /// <param name="cleanupIdleExecutorsTimeout">
    /// The time amount after which an idle executor considered obsolete and subject to removal.
    /// </param>
    protected PowerShellCommandExecutorFactoryBase(
        TimeSpan cleanupIdlExecutorsInterval,
        TimeSpan cleanupIdleExecutorsTimeout
    )
    {
        // An interval of zero turns off the periodic cleanup, so idle executors stay until the
        // factory is disposed or their organization is removed.
        if (cleanupIdlExecutorsInterval != TimeSpan.Zero)
        {
            cleanupExecutorsTask = new CleanupExecutorsTask(this, cleanupIdleExecutorsTimeout);
            TaskManager.Instance.RegisterPeriodicalTask(cleanupExecutorsTask, cleanupIdlExecutorsInterval);
        }

        Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeConfigurationCache.Change +=
            ExchangeConfigurationCache_Change;
    }

    /// <summary>
    /// Creates PowerShell command executor with the specified parameters.
    /// </summary>
    /// <param name="parameters">Executor parameters.</param>
    /// <returns>PowerShell command executor.</returns>
    public virtual IPowerShellCommandExecutor CreateExecutor(PSCommandExecutorParams parameters)
    {
        return CreateExecutor(parameters, CreateExecutorOptions.None);
    }

    /// <summary>
    /// Disposes the factory and all executor creates by it.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Creates or gets from the cache an executor using the specified options.
    /// </summary>
    /// <param name="parameters">Executor parameters.</param>
    /// <param name="options">Creation options.</param>
    /// <returns>PowerShell command executor.</returns>
    protected IPowerShellCommandExecutor CreateExecutor(
        PSCommandExecutorParams parameters,
        CreateExecutorOptions options
    )
    {
        // IgnoreCache returns a fresh executor that the cache never tracks, so the caller must
        // dispose it.
        if ((options & CreateExecutorOptions.IgnoreCache) != 0)
            return CreateExecutorCore(parameters);

        PSCommandExecutorId id = parameters.CreateExecutorId();

        // Try to find an executor in the cache.
        lock (syncRoot)
        {
            // Checked inside the lock so that a concurrent Dispose cannot slip between the check
            // and the lookup.
            ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(PowerShellCommandExecutorFactoryBase));

            if (executors.TryGetValue(id, out ExecutorReferenceCounter executorInfo))
            {
                if (IsSuitableFor(executorInfo, parameters))
                {
                    // We found needed executor in the cache.
                    return CreateWrapper(executorInfo);
                }

                // The cache must be organization specific, but executor is not suitable.
                // That means that the organization has been changed, so we need to remove
                // the executor from the cache.
                executors.Remove(id);
                executorInfo.Dispose();
            }
        }

        // UseCacheOnly returns null both on a cache miss and after a stale entry was evicted.
        if ((options & CreateExecutorOptions.UseCacheOnly) != 0)
            return null; // Executor not found in the cache.

        // Not found in cache, create a new instance.
        bool added = false;
        // Created outside the lock, so two threads may build executors for the same id. The second
        // re-checks below, uses the cached one and disposes its own.
        IPowerShellCommandExecutor newExecutor = CreateExecutorCore(parameters);
        try
        {
            lock (syncRoot)
            {
                ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(PowerShellCommandExecutorFactoryBase));

                if (!executors.TryGetValue(id, out ExecutorReferenceCounter executorCounter))
                {
                    executorCounter = new ExecutorReferenceCounter(newExecutor, parameters);
                    executors.Add(id, executorCounter);
                    added = true;
                }

                return CreateWrapper(executorCounter);
            }
        }
        finally
        {
            // If the executor is not added to the cache or the factory already disposed - delete it.
            if (!added)
            {
                newExecutor.Dispose();
            }
        }
    }

    /// <summary>
    /// Creates a wrapper of the PowerShell command executor.
    /// </summary>
    /// <param name="executorInfo">Executor refernce counter object.</param>
    /// <returns>PowerShell command executor wrapper.</returns>
    protected virtual PowerShellCommandExecutorWrapper CreateWrapper(ExecutorReferenceCounter executorInfo)
    {
        return new PowerShellCommandExecutorWrapper(executorInfo);
    }

    /// <summary>
    /// Creates PowerShell command executor with the specified parameters.
    /// </summary>
    /// <param name="parameters">Executor parameters.</param>
    /// <returns>PowerShell command executor.</returns>
    protected abstract IPowerShellCommandExecutor CreateExecutorCore(PSCommandExecutorParams parameters);

    /// <summary>
    /// Determines whether the specified executor can be used with specified parameters.
    /// </summary>
    /// <param name="executorCounter">PowerShell command executor reference counter to check.</param>
    /// <param name="parameters">Executor parameters.</param>
    /// <returns>
    /// <see langword="true"/> if the specified executor can be used with specified parameters; otherwise
    /// <see langword="false"/>.
    /// </returns>
    protected virtual bool IsSuitableFor(ExecutorReferenceCounter executorCounter, PSCommandExecutorParams parameters)
    {
        return true;
    }

    /// <summary>
    /// Disposes the factory and all executor creates by it.
    /// </summary>
    /// <param name="disposing">
    /// <see langword="true"/> if method was called by Dispose; <see langword="false"/> if by destructor.
    /// </param>
    protected virtual void Dispose(bool disposing)
    {
        Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeConfigurationCache.Change -=
            ExchangeConfigurationCache_Change;

        // Dispose all references objects to safty release all executors maintain by them.
        lock (syncRoot)
        {
            if (disposed)
                return;

            // SafeDispose all counters.
            // That allow to dispose all underlying executors that are not concurrently in use now.
            if (disposing)
            {
                foreach (KeyValuePair<PSCommandExecutorId, ExecutorReferenceCounter> pair in executors)
                {
                    pair.Value.Dispose();
                }
                executors.Clear();
            }

            disposed = true;
        }

        if (cleanupExecutorsTask != null)
        {
            TaskManager.Instance.UnregisterPeriodicalTask(cleanupExecutorsTask);
        }
    }

    /// <summary>
    /// Evicts every cached executor whose organization was removed, keeping in-use ones alive
    /// through their reference counts. Keys are collected first because the dictionary cannot
    /// change while it is being enumerated. An organization that was only changed is handled lazily
    /// by IsSuitableFor.
    /// </summary>
    private void ExchangeConfigurationCache_Change(
        object sender,
        Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeConfigurationChangeArgs args
    )
    {
        if (args.Removed.Count == 0)
            return;
        lock (syncRoot)
        {
            var cleared = new List<PSCommandExecutorId>();
            foreach (
                Daldalio.Adaxes.Adsi.Exchange.Configuration.ExchangeOrganization organization in args.Removed
            )
            {
                foreach (KeyValuePair<PSCommandExecutorId, ExecutorReferenceCounter> pair in executors)
                {
                    if (organization.ObjectGuid.Equals(pair.Key.OrganizationId))
                    {
                        cleared.Add(pair.Key);
                    }
                }
            }

            foreach (PSCommandExecutorId workspace in cleared)
            {
                executors[workspace].Dispose();
                executors.Remove(workspace);
            }
        }
    }
}
