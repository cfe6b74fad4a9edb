/*
 * Declares a disposable PowerShell executor for Exchange Online that imports its module into a
 * given PowerShell instance, returning a disposable, and checks command and parameter
 * availability.
 */
using System;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    internal interface IExchangeOnlinePowerShellCommandExecutor : PowerShell.IPowerShellCommandExecutor, IDisposable
	{
		IDisposable ImportExchangeOnlineModule(System.Management.Automation.PowerShell ps);
		bool IsCommandAvailable(string commandName, string[] commandParameters);
	}
}
