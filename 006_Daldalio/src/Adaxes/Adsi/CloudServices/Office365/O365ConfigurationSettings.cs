/*
 * Supplies Office 365 settings through one shared instance that is built when the type is first
 * used, from the application configuration section. The top container path and the trace settings
 * are computed once in the constructor and then kept. Every other property reads a named parameter
 * from ConfigurationParameterCache on each access and casts it, so those values follow the cache.
 * A parameter stored with a type other than the one the cast expects throws InvalidCastException
 * in the getter.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
	internal class O365ConfigurationSettings : IO365ConfigurationSettings
	{
		/// <summary>
		/// Runs the constructor once. Any exception it throws surfaces as
		/// TypeInitializationException on first use of the class, for example when the section is
		/// absent and O365SettingsSection.Instance yields null.
		/// </summary>
		private static readonly O365ConfigurationSettings instance = new O365ConfigurationSettings(O365SettingsSection.Instance);
		private AdsPath topContainerPath;
		private TraceConfigurationSettings traceSettings;

		public static O365ConfigurationSettings Instance
		{
			get { return instance; }
		}

		public O365ConfigurationSettings(O365SettingsSection configSection)
		{
			// The top container is a child of the replicated partition's cloud services path,
			// named by the configured RDN ("CN=Office 365" unless overridden).
			this.topContainerPath = BackendInfo.Current.ReplicatedPartition.CloudServicesPath.CreateChildPath(configSection.TopContainerRdn);
			// The trace element from the section is paired with the file name "o365api.trace.txt".
			this.traceSettings = new TraceConfigurationSettings(configSection.Trace, "o365api.trace.txt");
		}

		#region IO365ConfigurationSettings Members

		public AdsPath TopContainerPath
		{
			get { return this.topContainerPath; }
		}

		public bool CheckTenantCredentialRights
		{
			// No value is cached here: each call goes back to the parameter cache.
			get { return (bool)(ConfigurationParameterCache.Instance.GetParameter("O365.CheckTenantCredentialRights")); }
		}

		public TimeSpan StampExchangePropertiesPeriod
		{
			get { return (TimeSpan)(ConfigurationParameterCache.Instance.GetParameter("O365.StampExchangePropertiesPeriod")); }
		}

		public TimeSpan UpdateTenantDataPeriod
		{
			get { return (TimeSpan)(ConfigurationParameterCache.Instance.GetParameter("O365.UpdateTenantDataPeriod")); }
		}

		public IList<string> IgnoreExchangeServices
		{
			get { return (IList<string>)(ConfigurationParameterCache.Instance.GetParameter("O365.IgnoreExchangeServices")); }
		}

		public bool SuppressDirSyncedPropsUpdateWarnings
		{
			get { return (bool)(ConfigurationParameterCache.Instance.GetParameter("O365.SuppressDirSyncedPropsUpdateWarnings")); }
		}

		public string GraphApiAppId
		{
			get { return (string)(ConfigurationParameterCache.Instance.GetParameter("O365.GraphApiAppId")); }
		}

		public TraceConfigurationSettings TraceSettings
		{
			get { return this.traceSettings; }
		}

		#endregion
	}
}
