/*
 * Creates remote PowerShell executors for on-premise Exchange. Each executor gets the Exchange
 * version fixed at construction, the organization and credential passed in that call, and the
 * shared tracer instance.
 */
using System.Net;

using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal class OnPremiseRemotePowerShellCommandExecutorFactory : OnPremisePowerShellCommandExecutorFactory
	{
		private ADM_EXCHANGE_VERSION exchangeVersion;
		
		public OnPremiseRemotePowerShellCommandExecutorFactory(ADM_EXCHANGE_VERSION exchangeVersion)
		{
			this.exchangeVersion = exchangeVersion;
		}

		protected override PowerShell.IPowerShellCommandExecutor CreateExecutorCore(ExchangeOrganization exchangeOrganization, NetworkCredential credential)
		{
			// The cast throws InvalidCastException for any organization that isn't an
			// OnPremiseExchangeOrganization.
			return new OnPremiseRemotePowerShellCommandExecutor(exchangeVersion,
				(OnPremiseExchangeOrganization)exchangeOrganization, credential,
				ExchangePowerShellTracerFactory.GetInstance());
		}
	}
}
