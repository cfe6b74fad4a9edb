/*
 * Holds one remoting profile for a remote Exchange server: a connection URI template, an
 * authentication mechanism and three flags for skipping certificate checks. The values are copied
 * from the configuration element in the constructor and exposed read-only, so later changes to
 * that element are not seen here.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	internal class ExchangePowerShellRemotingConfigurationSettings
	{
		private readonly string connectionUriTemplate;
		private readonly RemotePowerShellAuthMechanism authenticationType;
		private readonly bool skipCACheck;
		private readonly bool skipCNCheck;
		private readonly bool skipRevocationCheck;

		public ExchangePowerShellRemotingConfigurationSettings(ExchangePowerShellRemotingSettingsElement configElement)
		{
			connectionUriTemplate = configElement.ConnectionUriTemplate;
			authenticationType = configElement.AuthenticationType;
			skipCACheck = configElement.SkipCACheck;
			skipCNCheck = configElement.SkipCNCheck;
			skipRevocationCheck = configElement.SkipRevocationCheck;
		}

		public string ConnectionUriTemplate => connectionUriTemplate;
		public RemotePowerShellAuthMechanism AuthenticationType => authenticationType;
		public bool SkipCACheck => skipCACheck;
		public bool SkipCNCheck => skipCNCheck;
		public bool SkipRevocationCheck => skipRevocationCheck;
	}
}
