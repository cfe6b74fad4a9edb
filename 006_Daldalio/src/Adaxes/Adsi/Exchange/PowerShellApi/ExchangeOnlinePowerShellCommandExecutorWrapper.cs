/*
 * Adds the Exchange Online operations to the shared executor wrapper by casting the wrapped
 * executor to IExchangeOnlinePowerShellCommandExecutor and forwarding each call with the arguments
 * unchanged.
 */
using System;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

using PowerShell = System.Management.Automation.PowerShell;

internal class ExchangeOnlinePowerShellCommandExecutorWrapper
    : PowerShellCommandExecutorWrapper, IExchangeOnlinePowerShellCommandExecutor
{
    public ExchangeOnlinePowerShellCommandExecutorWrapper(ReferenceCounter<IPowerShellCommandExecutor> executorCounter)
        : base(executorCounter)
    {
    }

    public IDisposable ImportExchangeOnlineModule(PowerShell ps)
    {
        return ((IExchangeOnlinePowerShellCommandExecutor)RealExecutor).ImportExchangeOnlineModule(ps);
    }

    public bool IsCommandAvailable(string commandName, string[] commandParameters)
    {
        return ((IExchangeOnlinePowerShellCommandExecutor)RealExecutor).IsCommandAvailable(commandName, commandParameters);
    }
}
