/*
 * Copies an Exchange PowerShell settings configuration element into read-only values once, in the
 * constructor. These cover the runspace limit, trace settings, a default remoting profile,
 * per-server remoting profiles, allowed remote server names and Exchange Online settings. Server
 * names compare case-insensitively in both the profile map and the allowed set.
 * GetRemotingSettings returns a server's own profile or falls back to the default.
 */
using Daldalio.Adaxes.Utils.Tracing;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
	internal class ExchangePowerShellConfigurationSettings
	{
		private readonly int maxRunspaceNumber;
		private readonly TraceConfigurationSettings traceSettings;

		private readonly ExchangePowerShellRemotingConfigurationSettings defaultRemotingSettings;
		/// <summary>
		/// Because of the case-insensitive comparer, Add in the constructor throws
		/// ArgumentException when two server entries have names that differ only in case.
		/// </summary>
		private readonly Dictionary<string, ExchangePowerShellRemotingConfigurationSettings> serverRemotingSettings = new Dictionary<string, ExchangePowerShellRemotingConfigurationSettings>(StringComparer.OrdinalIgnoreCase);

		private readonly HashSet<string> allowedRemoteServers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private readonly ExchangeOnlinePowerShellConfigurationSettings online;

		public ExchangePowerShellConfigurationSettings(ExchangePowerShellSettingsElement configElement)
		{
			maxRunspaceNumber = configElement.MaxRunspaceNumber;
			traceSettings = new TraceConfigurationSettings(configElement.Trace, "exchange.powershell.trace.txt");

			defaultRemotingSettings = new ExchangePowerShellRemotingConfigurationSettings(configElement.DefaultRemotingSettings);
			foreach (ExchangePowerShellServerSettingsElement serverSettingsConfig in configElement.ServersRemotingSettings)
			{
				ExchangePowerShellRemotingConfigurationSettings remotingSettings = new ExchangePowerShellRemotingConfigurationSettings(serverSettingsConfig.RemotingSettings);
				serverRemotingSettings.Add(serverSettingsConfig.ServerName, remotingSettings);
			}

			foreach (string server in configElement.AllowedRemoteServers)
			{
				allowedRemoteServers.Add(server);
			}

			online = new ExchangeOnlinePowerShellConfigurationSettings(configElement.Online);
		}

		public int MaxRunspaceNumber => maxRunspaceNumber;
		public TraceConfigurationSettings TraceSettings => traceSettings;
		public HashSet<string> AllowedRemoteServers => allowedRemoteServers;
		public ExchangeOnlinePowerShellConfigurationSettings Online => online;

		public ExchangePowerShellRemotingConfigurationSettings GetRemotingSettings(string serverName)
		{
			ExchangePowerShellRemotingConfigurationSettings result;
			// Example: with an entry for EXCH01, both EXCH01 and exch01 get its profile, while any
			// other name gets defaultRemotingSettings. A null name makes TryGetValue throw
			// ArgumentNullException.
			if (serverRemotingSettings.TryGetValue(serverName, out result))
			{
				return result;
			}

			return defaultRemotingSettings;
		}
	}
}
