using System.Net;

using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal abstract class ExchangePowerShellCommandExecutor
		: PowerShell.PowerShellCommandExecutor
	{
		/// <summary>
		/// The check runs before any runspace can be created, so a missing Exchange shell shows up
		/// here as one clear error.
		/// </summary>
		protected ExchangePowerShellCommandExecutor(NetworkCredential credential, ITracer tracer)
			: base(credential, tracer)
		{
			//Exchange command executor should only be used when the Exchange PowerShell connection API is installed,
			//hence this assertion, otherwise could lead to totally confusing exceptions on a RunspaceFactory.CreateRunspace().
			PowerShellExchangeApi.EnsurePowerShellIsInstalled();
		}
	}
}
