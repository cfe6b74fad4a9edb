/*
 * Runs PowerShell commands against Exchange Online through a runspace pool that is built on first
 * use and shared through a reference counter. Building the pool first gets an access token. It
 * then runs Connect-ExchangeOnline or Connect-IPPSSession in a throwaway PowerShell instance and
 * finds the temporary module that the connect step loaded by comparing loaded modules before and
 * after. Finally it opens a pool whose session state imports that module by path. The counter also
 * owns a timer-driven updater that swaps the token inside live connection contexts before it
 * expires, and calls the owner's ClearCurrentRunspacePool when the swap fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.Identity.Client;
using Microsoft.PowerShell.Commands;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

using PowerShell = System.Management.Automation.PowerShell;

internal class ExchangeOnlinePowerShellCommandExecutor : LocalPowerShellCommandExecutor, IExchangeOnlinePowerShellCommandExecutor
{
    /// <summary>
    /// Name and exact version that the factory installs and that CreatePSSessionState imports when
    /// the module is not already among the installed modules.
    /// </summary>
    public const string ExchangeModuleName = "ExchangeOnlineManagement";
    public const string ExchangeModuleVersion = "3.10.1";

    private readonly ExchangeOnlinePSCommandExecutorParams parameters;
    private readonly IAzureADAuthClient authClient;
    private readonly ITimerFactory timerFactory;

    public ExchangeOnlinePowerShellCommandExecutor(
        ExchangeOnlinePSCommandExecutorParams parameters,
        ITracer tracer,
        IAzureADAuthClient authClient,
        ITimerFactory timerFactory)
        : base(tracer)
    {
        this.parameters = parameters;
        this.authClient = authClient;
        this.timerFactory = timerFactory;
    }

    /// <summary>
    /// Translates errors from the base execution: translated ones pass through, an access-denied
    /// cause becomes an UnauthorizedAccessException with a connection message, and a bare Exception
    /// is wrapped.
    /// </summary>
    public override void Execute(IPowerShellCommand command)
    {
        try
        {
            base.Execute(command);
        }
        catch (ExchangeOnlinePSException)
        {
            throw;
        }
        catch (RuntimeException ex)
        {
            // Only a RuntimeException whose inner exception is UnauthorizedAccessException is
            // rewritten; any other RuntimeException is rethrown as is.
            if (ex.InnerException is UnauthorizedAccessException)
            {
                throw new UnauthorizedAccessException(
                    string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorConnectExchangeOnlineTemplate,
                        Strings.AccessDenied));
            }

            throw;
        }
        catch (Exception ex)
        {
            // Exact type comparison, so subclasses such as InvalidOperationException are rethrown
            // untouched and only an instance of Exception itself is wrapped.
            if (ex.GetType() == typeof(Exception))
            {
                throw ExchangeOnlinePSException.CreateFrom(ex);
            }

            throw;
        }
    }

    protected override RunspacePool CreateRunspacePool()
    {
        // Pools for this executor come from CreateRunspacePoolReferenceCounter through
        // CreateRunspacePoolWrapper, which does not call this method.
        throw new NotSupportedException();
    }

    public override void Test()
    {
        // A query limited to one recipient is enough to prove that the connection and token work;
        // failures surface through Execute's translation.
        var cmd = new GetRecipientCommand
        {
            ResultSize = 1
        };

        Execute(cmd);
    }

    internal ExchangeOnlinePSCommandExecutorParams Parameters
    {
        get { return parameters; }
    }

    protected override PowerShellCommandExecutor.RunspacePoolWrapper
        CreateRunspacePoolWrapper()
    {
        // The lookup and creation run under SyncRoot, so concurrent callers share one counter and
        // the connect step runs once. Other callers wait for the whole connection time.
        lock (SyncRoot)
        {
            var refCounter = GetRunspacePoolCounter();
            if (refCounter == null)
            {
                refCounter = CreateRunspacePoolReferenceCounter();
                SetRunspacePoolCounter(refCounter);
            }

            return new PowerShellCommandExecutor.RunspacePoolWrapper(refCounter);
        }
    }

    private ReferenceCounter<RunspacePool> CreateRunspacePoolReferenceCounter()
    {
        var sessionState = CreatePSSessionState();
        int maxRunspaceNumber =
            ExchangeConfigurationSettings.Instance.PowerShellSettings.Online.MaxRunspaceNumber;

        // The trace record is always written in the finally block, marked as success once the pool
        // opens, or with the exception otherwise.
        var traceRec =
            new TraceRecord(string.Format(CultureInfo.InvariantCulture,
                AdsiStrings.ExchangePSTraceConnectToExchangeOnlineTemplate,
                parameters.Credential.PrincipalName, maxRunspaceNumber));
        try
        {
            // Token for the Exchange resource of the configured national cloud. Its expiry later
            // drives the updater's first timer.
            var authResult = this.authClient.AcquireToken(
                parameters.NationalCloud.AuthUrl,
                parameters.Credential,
                parameters.NationalCloud.ExchangeAuthResourceUrl,
                AzureADAuthOptions.RenewToken);

            PSModuleInfo tmpModule;
            using (var ps = PowerShell.Create(sessionState))
            {
                // Snapshot of the modules loaded before connecting. Only modules the connect
                // command adds afterwards can be picked as the temporary module.
                var finder = new ExchangeOnlineTmpModuleFinder(parameters.IpPsSession);
                finder.AddCurrentlyLoadedModulesToIgnored(ps);

                Command connectCommand;
                if (parameters.IpPsSession)
                {
                    connectCommand = new Command("Connect-IPPSSession");
                    // ConnectionUri is added only when the national cloud defines one. Otherwise
                    // the cmdlet's own default endpoint is used.
                    if (parameters.NationalCloud.ExchangeIpPsUrl != null)
                    {
                        connectCommand.Parameters.Add("ConnectionUri",
                            parameters.NationalCloud.ExchangeIpPsUrl);
                    }
                }
                else
                {
                    connectCommand = new Command("Connect-ExchangeOnline");
                    connectCommand.Parameters.Add("ExchangeEnvironmentName",
                        parameters.NationalCloud.ExchangePSEnvironment);
                    connectCommand.Parameters.Add("SkipLoadingFormatData");
                }

                connectCommand.Parameters.Add("AccessToken", authResult.AccessToken);
                connectCommand.Parameters.Add("Organization", parameters.TenantInitialDomain);

                // The generated module files are placed under an "ExoModules" subdirectory of the
                // application's local data directory.
                string moduleDir = Path.Combine(
                    AdaxesEnvironment.GetLocalApplicationDataDirectory(true), "ExoModules");
                connectCommand.Parameters.Add("EXOModuleBasePath", moduleDir);

                ps.Commands.AddCommand(connectCommand);
                ps.Invoke();
                // Non-terminating errors do not throw from Invoke, so the first recorded error is
                // rethrown to fail the connection.
                if (ps.Streams.Error.Count > 0)
                {
                    throw ps.Streams.Error[0].Exception;
                }
                // Clearing is required because GetLoadedModules appends Get-Module. Without it,
                // Get-Module would be piped after the connect command and the connect step would
                // run again.
                ps.Commands.Clear();

                tmpModule = finder.GetExchangeOnlineTmpModule(ps);
                if (tmpModule == null)
                {
                    throw new ExchangeOnlinePSException(
                        string.Format(CultureInfo.CurrentCulture,
                            AdsiStrings.ErrorConnectExchangeOnlineTemplate,
                            AdsiStrings.ErrorNoTmpModuleFound), null, null);
                }
            }

            // A new session state that imports the temporary module by path gives every runspace
            // in the pool the connected cmdlets.
            sessionState = CreatePSSessionState();
            sessionState.ImportPSModule(new[]
            {
                tmpModule.Path
            });

            RunspacePool pool = null;
            AuthTokenUpdater tokenUpdater = null;
            // If opening fails, the pool and updater built so far are disposed here. On success,
            // ownership of both passes to RunspacePoolRefCounter.
            try
            {
                pool = RunspaceFactory.CreateRunspacePool(sessionState);
                pool.SetMaxRunspaces(maxRunspaceNumber);
                pool.Open();
                traceRec.SetSuccessResult();
                tokenUpdater = new AuthTokenUpdater(this, authResult);
                return new RunspacePoolRefCounter(pool, tmpModule, tokenUpdater);
            }
            catch (Exception)
            {
                pool?.Dispose();
                tokenUpdater?.Dispose();
                throw;
            }
        }
        catch (Exception ex)
        {
            traceRec.SetResult(ex, false);
            throw;
        }
        finally
        {
            Tracer?.WriteRecord(traceRec);
        }
    }

    private static InitialSessionState CreatePSSessionState()
    {
        // ThrowOnRunspaceOpenError makes a runspace open fail when a module cannot load, instead
        // of yielding a runspace without the cmdlets.
        var sessionState = InitialSessionState.CreateDefault2();
        sessionState.ThrowOnRunspaceOpenError = true;
        sessionState.ImportPSModulesFromPath(PSModuleInstaller.Instance.ModulesDirPath);
        // Names are reduced with GetFileNameWithoutExtension, so a path such as
        // ...\ExchangeOnlineManagement.psd1 compares as ExchangeOnlineManagement and the pinned
        // version is not imported a second time.
        if (!sessionState.Modules.Any(module =>
                string.Equals(Path.GetFileNameWithoutExtension(module.Name), ExchangeModuleName,
                    StringComparison.OrdinalIgnoreCase)))
        {
            sessionState.ImportPSModule(new[] { CreateExchangeOnlineModuleSpec() });
        }
        return sessionState;
    }

    private static ModuleSpecification CreateExchangeOnlineModuleSpec()
    {
        return new ModuleSpecification(new Hashtable
        {
            {"ModuleName", ExchangeModuleName},
            {"RequiredVersion", ExchangeModuleVersion}
        });
    }

    /// <summary>
    /// Imports the connected temporary module globally into the caller's PowerShell instance. The
    /// returned wrapper keeps the pool and its token updater alive until the caller disposes it.
    /// </summary>
    public IDisposable ImportExchangeOnlineModule(PowerShell ps)
    {
        var res = CreateRunspacePoolWrapper();
        var tmpModule = ((RunspacePoolRefCounter)res.RunspacePoolReferenceCounter)
            .TempModule;
        var psCmd = new PSCommand();
        psCmd.AddCommand("Import-Module");
        psCmd.AddParameter("Name", tmpModule.Path);
        psCmd.AddParameter("Global");
        psCmd.AddParameter("Force");
        psCmd.AddParameter("DisableNameChecking");
        // Assigning Commands replaces anything already queued on the caller's instance.
        ps.Commands = psCmd;
        ps.Invoke();
        if (ps.Streams.Error.Count != 0)
        {
            throw ps.Streams.Error[0].Exception;
        }
        return res;
    }

    /// <summary>
    /// Runs Get-Command for the name, restricted to the temporary module and to the given
    /// parameters. The using block holds a pool reference while the check runs.
    /// </summary>
    public bool IsCommandAvailable(string commandName, string[] commandParameters)
    {
        using (var executor = CreateRunspacePoolWrapper())
        {
            var tmpModule = ((RunspacePoolRefCounter)executor.RunspacePoolReferenceCounter)
                .TempModule;
            var cmd = new GetCommand
            {
                CmdletName = commandName,
                Module = tmpModule.Name,
                Params = commandParameters
            };
            try
            {
                Execute(cmd);
            }
            catch (CommandNotFoundException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Reference-counted pool that also carries the temporary module, so later callers can import
    /// it, and the token updater, which it disposes.
    /// </summary>
    private class RunspacePoolRefCounter : ReferenceCounter<RunspacePool>
    {
        private readonly PSModuleInfo tempModule;
        private readonly AuthTokenUpdater tokenUpdater;

        public RunspacePoolRefCounter(RunspacePool targetObject, PSModuleInfo tempModule,
            AuthTokenUpdater tokenUpdater)
            : base(targetObject)
        {
            this.tempModule = tempModule;
            this.tokenUpdater = tokenUpdater;
        }

        /// <summary>
        /// Unloads the temporary module before the pool is disposed. The module is imported into
        /// this fresh instance first, because Remove-Module by name acts only on modules loaded in
        /// the current session. Errors are swallowed so that disposal continues.
        /// </summary>
        protected override void BeforeTargetDispose(RunspacePool target)
        {
            base.BeforeTargetDispose(target);
            try
            {
                using (var ps = PowerShell.Create())
                {
                    ps.AddCommand("Import-Module");
                    ps.AddParameter("ModuleInfo", tempModule);
                    ps.Invoke();
                    if (ps.Streams.Error.Count != 0)
                    {
                        throw ps.Streams.Error[0].Exception;
                    }
                    ps.Commands.Clear();
                    var cmd = new Command("Remove-Module");
                    cmd.Parameters.Add("Name", tempModule.Name);
                    ps.Commands.AddCommand(cmd);
                    ps.Invoke();
                    if (ps.Streams.Error.Count != 0)
                    {
                        throw ps.Streams.Error[0].Exception;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The base disposal runs first, and only then is the token timer stopped. This happens
        /// only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                tokenUpdater.Dispose();
            }
        }

        public PSModuleInfo TempModule
        {
            get { return tempModule; }
        }
    }

    /// <summary>
    /// Picks the module that the connect command generated, out of all modules loaded in the same
    /// PowerShell instance.
    /// </summary>
    private class ExchangeOnlineTmpModuleFinder
    {
        private const string cmdletToCheck = "Get-Mailbox";
        private const string moduleNamePrefix = "tmpEXO_";

        private readonly bool ipPsSession;
        /// <summary>
        /// Stays null until AddCurrentlyLoadedModulesToIgnored is called; in that case no module is
        /// skipped.
        /// </summary>
        private HashSet<Guid> modulesToIgnore;

        public ExchangeOnlineTmpModuleFinder(bool ipPsSession)
        {
            this.ipPsSession = ipPsSession;
        }

        public void AddCurrentlyLoadedModulesToIgnored(PowerShell ps)
        {
            if (modulesToIgnore == null)
            {
                modulesToIgnore = new HashSet<Guid>();
            }

            var loadedModules = GetLoadedModules(ps);
            foreach (var module in loadedModules)
            {
                modulesToIgnore.Add(module.Guid);
            }
        }

        /// <summary>
        /// New modules are filtered as follows: the ExchangeOnlineManagement module itself is
        /// skipped, and for a non-IPPS connection a module must export Get-Mailbox. If no module is
        /// left, the result is null; if one is left, it is returned. For example, if the candidates
        /// are A and tmpEXO_x, tmpEXO_x is returned; if no name carries the prefix, the first
        /// candidate is returned.
        /// </summary>
        public PSModuleInfo GetExchangeOnlineTmpModule(PowerShell ps)
        {
            var retVal = new List<PSModuleInfo>();
            var loadedModules = GetLoadedModules(ps);
            foreach (var module in loadedModules)
            {
                if (modulesToIgnore != null && modulesToIgnore.Contains(module.Guid))
                {
                    continue;
                }
                if (StringComparer.OrdinalIgnoreCase.Equals(ExchangeModuleName, module.Name))
                {
                    continue;
                }

                if (!ipPsSession)
                {
                    const string cmdlet = cmdletToCheck;
                    if (!module.ExportedCommands.ContainsKey(cmdlet))
                    {
                        continue;
                    }
                }
                retVal.Add(module);
            }
            if (retVal.Count == 0)
            {
                return null;
            }
            if (retVal.Count == 1)
            {
                return retVal[0];
            }

            foreach (var module in retVal)
            {
                if (module.Name.StartsWith(moduleNamePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    return module;
                }
            }

            return retVal[0];
        }

        /// <summary>
        /// Expects no other commands queued on the instance. Commands and streams are cleared
        /// afterwards so that repeated calls work and stale errors do not trip the next error
        /// check.
        /// </summary>
        private static Collection<PSModuleInfo> GetLoadedModules(PowerShell ps)
        {
            ps.AddCommand("Get-Module");
            var loadedModules = ps.Invoke<PSModuleInfo>();

            if (ps.Streams.Error.Count > 0)
            {
                throw ps.Streams.Error[0].Exception;
            }
            ps.Commands.Clear();
            ps.Streams.ClearStreams();
            return loadedModules;
        }
    }

    /// <summary>
    /// Renews the access token before it expires. Each firing disposes its timer and schedules the
    /// next one only after a successful swap. Both Dispose and the timer path lock on this
    /// instance.
    /// </summary>
    private sealed class AuthTokenUpdater : IDisposable
    {
        private readonly ExchangeOnlinePowerShellCommandExecutor owner;
        private AuthenticationResult authResult;
        private IDisposable timer;
        private bool disposed;

        public AuthTokenUpdater(ExchangeOnlinePowerShellCommandExecutor owner, AuthenticationResult authResult)
        {
            this.owner = owner;
            this.authResult = authResult;
            this.timer = this.owner.timerFactory.Create(this.UpdateAuthToken, CalculateReconnectTimespan(authResult), false);
        }

        public void Dispose()
        {
            lock (this)
            {
                if (this.disposed)
                {
                    return;
                }
                this.timer?.Dispose();
                this.timer = null;
                this.disposed = true;
            }
        }

        /// <summary>
        /// The timer is set to fire ten minutes before expiry, but never later than expiry. For
        /// example, 60 minutes left gives 50 minutes, 5 minutes left gives 5 minutes, and an
        /// already expired token gives a retry in 1 minute.
        /// </summary>
        private static TimeSpan CalculateReconnectTimespan(AuthenticationResult authResult)
        {
            var remArexpiredTokenttime = authResult.ExpiresOn.UtcDateTime.Subtract(DateTime.UtcNow);
            if (remArexpiredTokenttime < TimeSpan.Zero)
            {
                return TimeSpan.FromMinutes(1);
            }

            var delay = remArexpiredTokenttime.Subtract(TimeSpan.FromSeconds(600));
            if (delay < TimeSpan.Zero)
            {
                return remArexpiredTokenttime;
            }

            return delay;
        }

        private void UpdateAuthToken()
        {
            var traceRecord = new TraceRecord(string.Format(CultureInfo.InvariantCulture, DebugStrings.TraceUpdateAccessTokenTemplate, this.owner.parameters.TenantInitialDomain));

            try
            {

                // The disposed check and the timer teardown are done under the lock. Token
                // acquisition runs outside it, so Dispose is not blocked by a network call.
                lock (this)
                {
                    if (this.disposed)
                    {
                        return;
                    }
                    this.timer.Dispose();
                    this.timer = null;
                }

                var newAuthResult = this.owner.authClient.AcquireToken(
                    this.owner.parameters.NationalCloud.AuthUrl,
                    this.owner.parameters.Credential,
                    this.owner.parameters.NationalCloud.ExchangeAuthResourceUrl,
                    AzureADAuthOptions.RenewToken);

                // If the swap succeeds, the new result becomes the previous token for the next
                // round. The next timer is created only if Dispose has not run in the meantime.
                if (UpdateAuthTokenCore(this.authResult, newAuthResult))
                {
                    this.authResult = newAuthResult;
                    lock (this)
                    {
                        if (!this.disposed)
                        {
                            this.timer = this.owner.timerFactory.Create(this.UpdateAuthToken, CalculateReconnectTimespan(newAuthResult), false);
                        }
                    }
                    traceRecord.SetResult(DebugStrings.TraceSucceed);
                }
                else
                {
                    traceRecord.SetResult(DebugStrings.TraceFailed);
                    // If no context held the old token, or anything threw, the owner's pool is
                    // cleared and no new timer is created.
                    this.owner.ClearCurrentRunspacePool();
                }
            }
            catch (Exception ex)
            {
                traceRecord.SetResult(ex, true);
                this.owner.ClearCurrentRunspacePool();
            }
            finally
            {
                this.owner.Tracer?.WriteRecord(traceRecord);
            }
        }

        /// <summary>
        /// Finds the connection context whose auth header contains the old token and gives it a
        /// token provider built from the new token. Contexts are read through a static factory
        /// method, not through the pool's runspaces. The result is true only when the script
        /// returns exactly one value and that value is boolean true.
        /// </summary>
        private static bool UpdateAuthTokenCore(AuthenticationResult prevResult,
            AuthenticationResult newResult)
        {
            var sessionState = CreatePSSessionState();
            sessionState.Variables.Add(new SessionStateVariableEntry("prevToken", prevResult.AccessToken, null));
            sessionState.Variables.Add(new SessionStateVariableEntry("newToken", newResult.AccessToken, null));
            using (var ps = PowerShell.Create(sessionState))
            {
                ps.AddScript(
                    @"
$allContexts = [Microsoft.Exchange.Management.ExoPowershellSnapin.ConnectionContextFactory]::GetAllConnectionContexts()
foreach ($context in $allContexts)
{
    $contextAuthHeader = $context.GetAuthHeader()
    if ($contextAuthHeader.AuthorizationHeader.Contains($prevToken))
    {
        $createTokenContext = New-Object ""Microsoft.Exchange.Management.AdminApiProvider.Authentication.TokenProviderContext"" @(""Default"", 
            $Context.ClientAppId, $context.ConnectionUri, $null, $null,  $null, $null, $null, $null, $null, $newToken, 
            $context.Organization, $null, $context.ConnectionUri, $false, $null, $null, $null, $null, $null) 
        
        $newTokenProvider = [Microsoft.Exchange.Management.AdminApiProvider.Authentication.TokenProviderFactory]::CreateTokenProvider($createTokenContext)
        $context.TokenProvider = $newTokenProvider
        $context.PowerShellTokenInfo = $newTokenProvider.GetAccessToken()
        $true;
        return;
    }
}
$false"
                );
                var res = ps.Invoke<object>();
                if (ps.Streams.Error.Count != 0)
                {
                    throw ps.Streams.Error[0].Exception;
                }
                if (res.Count == 1)
                {
                    var o = res[0];
                    if (o is bool)
                    {
                        return (bool)o;
                    }
                }
                return false;
            }
        }
    }
}
