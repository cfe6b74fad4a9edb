using System;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

/// <summary>
/// Represents a factory that creates PowerShell command executor for Exchange On-Premises. It manages the life time of
/// this executors, and provides access to the cached ones.
/// </summary>
internal class OnPremisePowerShellCommandExecutorFactory : PowerShellCommandExecutorFactoryBase
{
    private readonly ADM_EXCHANGE_VERSION exchangeVersion;

    /// <summary>
    /// Creates an instance of the <see cref="OnPremisePowerShellCommandExecutorFactory"/> class.
    /// </summary>
    /// <param name="exchangeVersion">Minimal Exchange version the PowerShell executor must support.</param>
    public OnPremisePowerShellCommandExecutorFactory(ADM_EXCHANGE_VERSION exchangeVersion)
        : this(exchangeVersion, CleanupIdlExecutorsIntervalDefault, CleanupIdleExecutorsTimeoutDefault) { }

    /// <summary>
    /// Creates an instance of the <see cref="OnPremisePowerShellCommandExecutorFactory"/> class.
    /// </summary>
    /// <param name="exchangeVersion">Minimal Exchange version the PowerShell executor must support.</param>
    /// <param name="cleanupIdlExecutorsInterval">The interval of running the task of cleanup idle executors.</param>
    /// <param name="cleanupIdleExecutorsTimeout">
    /// The time amount after which an idle executor considered obsolete and subject to removal.
    /// </param>
    public OnPremisePowerShellCommandExecutorFactory(
        ADM_EXCHANGE_VERSION exchangeVersion,
        TimeSpan cleanupIdlExecutorsInterval,
        TimeSpan cleanupIdleExecutorsTimeout
    )
        : base(cleanupIdlExecutorsInterval, cleanupIdleExecutorsTimeout)
    {
        this.exchangeVersion = exchangeVersion;
    }

    /// <summary>
    /// The cast assumes every request to this factory carries on-premises parameters. Any other
    /// type throws InvalidCastException.
    /// </summary>
    protected override IPowerShellCommandExecutor CreateExecutorCore(PSCommandExecutorParams parameters)
    {
        var executorParams = (OnPremiseExchangePSCommandExecutorParams)parameters;
        return new OnPremiseRemotePowerShellCommandExecutor(
            exchangeVersion,
            executorParams.Organization,
            executorParams.Credential,
            ExchangePowerShellTracerFactory.GetInstance()
        );
    }

    /// <summary>
    /// Compares references, not values. Once the configuration reloads and builds a new
    /// organization object, a cached executor with an equal key is treated as stale and is rebuilt.
    /// </summary>
    protected override bool IsSuitableFor(ExecutorReferenceCounter executorCounter, PSCommandExecutorParams parameters)
    {
        // The organization must be the same.
        return (
            (object)((OnPremiseExchangePSCommandExecutorParams)executorCounter.Parameters).Organization
            == (object)((OnPremiseExchangePSCommandExecutorParams)parameters).Organization
        );
    }
}
