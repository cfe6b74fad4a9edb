/*
 * Holds tracing settings for the Azure AD connector, built from the given configuration element
 * together with the name azureAD.trace.txt.
 */
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
	internal class AzureADConfigurationSettings
	{
		private readonly TraceConfigurationSettings trace;

		public AzureADConfigurationSettings(AzureADSettingsConfigurationElement configElement)
		{
			this.trace = new TraceConfigurationSettings(configElement.Trace, "azureAD.trace.txt");
		}

		public TraceConfigurationSettings Trace => this.trace;
	}
}
