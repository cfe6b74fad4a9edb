/*
 * Hands out Exchange Online executors from a process-wide factory and installs the module package
 * once, before the first executor is built. A cached executor is used without locking when one is
 * available. Otherwise creation is serialized per executor id, so concurrent requests for the same
 * id wait while requests for different ids proceed. The singleton is created lazily, wrapped in a
 * reference counter, and released when the service shuts down. Before installation, an AllSigned
 * or Restricted execution policy is relaxed for the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management.Automation;
using System.Threading;
using Microsoft.PowerShell;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

using PowerShell = System.Management.Automation.PowerShell;

internal class ExchangeOnlinePowerShellCommandExecutorFactory : PowerShellCommandExecutorFactoryBase
{
    private const string modulePackageFileName = "exchangeonlinemanagement.nupkg";

    static readonly object singletonSyncRoot = new object();

    private readonly object installModuleSyncRoot = new object();

    private bool isModuleInstalled;

    private static ExchangeOnlinePowerShellCommandExecutorFactory singleton;
    private static ReferenceCounter<IPowerShellCommandExecutorFactory> singletonCounter;

    public ExchangeOnlinePowerShellCommandExecutorFactory()
        : base(TimeSpan.Zero, TimeSpan.Zero)
    {
    }

    public static ExchangeOnlinePowerShellCommandExecutorFactory Singleton
    {
        get
        {
            EnsureSingletonInitialized();
            return singleton;
        }
    }

    /// <summary>
    /// The first attempt uses only the cache and takes no lock. The second runs under a per-id
    /// lock, so at most one thread builds an executor for a given id at a time.
    /// </summary>
    public override IPowerShellCommandExecutor CreateExecutor(PSCommandExecutorParams parameters)
    {
        var executor = CreateExecutor(parameters, CreateExecutorOptions.UseCacheOnly);
        if (executor != null)
        {
            return executor;
        }
        using (CreateExecutorSyncRoot.Enter(parameters.CreateExecutorId()))
        {
            executor = CreateExecutor(parameters, CreateExecutorOptions.None);
        }
        return executor;
    }

    /// <summary>
    /// Holds an executor id for the length of a using block, with one static set shared by all
    /// instances.
    /// </summary>
    private sealed class CreateExecutorSyncRoot : IDisposable
    {
        private static readonly HashSet<PSCommandExecutorId> usedIds = new HashSet<PSCommandExecutorId>();

        private readonly PSCommandExecutorId id;

        private CreateExecutorSyncRoot(PSCommandExecutorId id)
        {
            this.id = id;
        }

        public static CreateExecutorSyncRoot Enter(PSCommandExecutorId id)
        {
            // Monitor.Wait releases the set's lock while waiting and retakes it after a PulseAll.
            // The loop then checks again, because only one of the woken threads can claim the id.
            while (true)
            {
                lock (usedIds)
                {
                    if (!usedIds.Contains(id))
                    {
                        usedIds.Add(id);
                        return new CreateExecutorSyncRoot(id);
                    }
                    System.Threading.Monitor.Wait(usedIds);
                }
            }
        }

        public void Dispose()
        {
            // Removing the id and waking every waiter lets one waiting thread for this id proceed,
            // while the rest go back to waiting.
            lock (usedIds)
            {
                usedIds.Remove(id);
                System.Threading.Monitor.PulseAll(usedIds);
            }
        }
    }

    protected override PowerShellCommandExecutorWrapper CreateWrapper(
        ExecutorReferenceCounter executorInfo)
    {
        return new ExchangeOnlinePowerShellCommandExecutorWrapper(executorInfo);
    }

    protected override IPowerShellCommandExecutor CreateExecutorCore(
        PSCommandExecutorParams parameters)
    {
        // Installation is attempted before every build but does its work only once per factory
        // instance.
        EnsureModuleInstalled();
        return new ExchangeOnlinePowerShellCommandExecutor(
            (ExchangeOnlinePSCommandExecutorParams)parameters,
            ExchangePowerShellTracerFactory.GetInstance(),
            AzureADAuthClient.Instance,
            new TimerFactory());
    }

    protected override bool IsSuitableFor(
        PowerShellCommandExecutorFactoryBase.ExecutorReferenceCounter executorCounter,
        PSCommandExecutorParams parameters)
    {
        var currentParameters = (ExchangeOnlinePSCommandExecutorParams)executorCounter.Parameters;
        var checkedParameters = (ExchangeOnlinePSCommandExecutorParams)parameters;
        // A cached executor matches when its credential equals the requested one. No other
        // parameter field is compared.
        return currentParameters.Credential
            .Equals(checkedParameters.Credential);
    }

    /// <summary>
    /// Bypasses the cache and the per-id lock, building a fresh executor through the IgnoreCache
    /// option.
    /// </summary>
    public IPowerShellCommandExecutor CreateNewExecutor(
        PSCommandExecutorParams parameters)
    {
        return CreateExecutor(parameters,
            CreateExecutorOptions.IgnoreCache);
    }

    public static IPowerShellCommandExecutorFactory CreateSingletonWrapper()
    {
        EnsureSingletonInitialized();
        return new PowerShellCommandExecutorFactoryWrapper(singletonCounter);
    }

    /// <summary>
    /// Double-checked initialization: singleton is read without the lock, so it is assigned last.
    /// The barrier makes singletonCounter visible to any thread that sees a non-null singleton. The
    /// shutdown handler is attached once.
    /// </summary>
    private static void EnsureSingletonInitialized()
    {
        if (singleton == null)
        {
            lock (singletonSyncRoot)
            {
                if (singleton == null)
                {
                    var localSingleton = new ExchangeOnlinePowerShellCommandExecutorFactory();
                    singletonCounter =
                        new ReferenceCounter<IPowerShellCommandExecutorFactory>(localSingleton);
                    Thread.MemoryBarrier();
                    singleton = localSingleton;
                    Initializer.ServiceShutDown += Initializer_ServiceShutDown;
                }
            }
        }
    }

    private void EnsureModuleInstalled()
    {
        lock (this.installModuleSyncRoot)
        {
            // The flag is set even after a failed install, which is only logged, so later calls do
            // not retry.
            if (this.isModuleInstalled)
            {
                return;
            }

            CheckExecutionPolicy();
            var installer = PSModuleInstaller.Instance;

            if (!installer.IsModuleInstalled(ExchangeOnlinePowerShellCommandExecutor.ExchangeModuleName, ExchangeOnlinePowerShellCommandExecutor.ExchangeModuleVersion))
            {
                // The package is expected in a Resources folder next to the application binaries.
                var modulePackageFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", modulePackageFileName);
                try
                {
                    installer.InstallModule(modulePackageFilePath);
                }
                catch (Exception ex)
                {
                    Logger.Log(1316, new object[] {ExchangeOnlinePowerShellCommandExecutor.ExchangeModuleName, ex.Message}, new LogMessageOptions
                    {
                        Exception = ex,
                    });
                }
            }

            this.isModuleInstalled = true;
        }
    }

    /// <summary>
    /// Switches to RemoteSigned at Process scope only when the effective policy is AllSigned or
    /// Restricted. Failures are ignored, and the machine and user scopes are left unchanged.
    /// </summary>
    private static void CheckExecutionPolicy()
    {
        var policy = GetCurrentExecutionPolicy();
        if (policy == ExecutionPolicy.AllSigned || policy == ExecutionPolicy.Restricted)
        {
            try
            {
                SetProcessExecutionPolicy(ExecutionPolicy.RemoteSigned);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Any failure, or an empty result, yields Undefined, which leaves the policy untouched.
    /// </summary>
    private static ExecutionPolicy GetCurrentExecutionPolicy()
    {
        try
        {
            using (var ps = PowerShell.Create())
            {
                ps.AddCommand("Get-ExecutionPolicy");

                var policies = ps.Invoke<ExecutionPolicy>();
                if (policies == null || policies.Count == 0)
                {
                    return ExecutionPolicy.Undefined;
                }

                return policies[0];
            }
        }
        catch (Exception)
        {
            return ExecutionPolicy.Undefined;
        }
    }

    private static void SetProcessExecutionPolicy(ExecutionPolicy policy)
    {
        using (var ps = PowerShell.Create())
        {
            ps.AddCommand("Set-ExecutionPolicy");
            ps.AddParameter("ExecutionPolicy", policy);
            ps.AddParameter("Scope", ExecutionPolicyScope.Process);
            ps.AddParameter("Confirm", false);

            ps.Invoke();
            if (ps.Streams.Error.Count != 0)
            {
                throw ps.Streams.Error[0].Exception;
            }

        }
    }

    private static void Initializer_ServiceShutDown(object sender, EventArgs eventArgs)
    {
        singletonCounter.Dispose();
    }

    /// <summary>
    /// Exceptions are caught inside the work item because an unhandled exception on a thread-pool
    /// thread ends the process.
    /// </summary>
    public void EnsurePSModuleInstalledAsync()
    {
        ThreadPool.QueueUserWorkItem(_ =>
        {
            try
            {
                EnsureModuleInstalled();
            }
            catch (Exception ex)
            {
                Adaxes.Logger.Log(2999, new LogMessageOptions
                {
                    Exception = ex,
                });
            }
        });
    }
}
