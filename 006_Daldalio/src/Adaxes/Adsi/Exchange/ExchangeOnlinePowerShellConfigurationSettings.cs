/*
 * Copies the two Exchange Online PowerShell values out of a configuration element at construction,
 * so later changes to that element do not reach this object.
 */
using System;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	/// <summary>
	/// Immutable snapshot of the Exchange Online PowerShell settings.
	/// </summary>
	internal class ExchangeOnlinePowerShellConfigurationSettings
	{
		private readonly int maxRunspaceNumber;
		private readonly string autodiscoveryServiceUrl;

		public ExchangeOnlinePowerShellConfigurationSettings(ExchangeOnlinePowerShellSettingsElement configElement)
		{
			if (configElement == null)
			{
				throw new ArgumentNullException("configElement");
			}
			// When the configuration file leaves them out, these read the element's defaults: 10
			// runspaces and the Exchange Online Autodiscover service address.
			maxRunspaceNumber = configElement.MaxRunspaceNumber;
			autodiscoveryServiceUrl = configElement.AutodiscoveryServiceUrl;
		}

		public int MaxRunspaceNumber => maxRunspaceNumber;
		public string AutodiscoveryServiceUrl => autodiscoveryServiceUrl;
	}
}
