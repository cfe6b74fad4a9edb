/*
 * Exposes the Microsoft 365 settings. The periodic intervals, ignored Exchange service names,
 * warning suppression flag and app ids are looked up in ConfigurationParameterCache by key on
 * every property read and cast to the expected type, so a changed cached value is seen on the next
 * read. Trace settings are built once, when the shared Instance is created from
 * M365SettingsSection.Instance during type initialization.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Microsoft365
{
    internal class M365ConfigurationSettings : IM365ConfigurationSettings
    {
        private readonly TraceConfigurationSettings traceSettings;

        public M365ConfigurationSettings(M365SettingsSection configSection)
        {
            traceSettings = new TraceConfigurationSettings(configSection.Trace, "m365api.trace.txt");
        }
        public TimeSpan StampExchangePropertiesPeriod
        {
            // The unboxing cast throws InvalidCastException if the cached value is not a TimeSpan,
            // and NullReferenceException if it is null. The same holds for the bool property
            // below.
            get { return (TimeSpan)ConfigurationParameterCache.Instance.GetParameter("O365.StampExchangePropertiesPeriod"); }
        }

        public TimeSpan UpdateTenantDataPeriod
        {
            get { return (TimeSpan)ConfigurationParameterCache.Instance.GetParameter("O365.UpdateTenantDataPeriod"); }
        }

        public IList<string> IgnoreExchangeServices
        {
            get { return (IList<string>)ConfigurationParameterCache.Instance.GetParameter("O365.IgnoreExchangeServices"); }
        }

        public bool SuppressDirSyncedPropsUpdateWarnings
        {
            get { return (bool)ConfigurationParameterCache.Instance.GetParameter("O365.SuppressDirSyncedPropsUpdateWarnings"); }
        }

        public string GraphApiAppId
        {
            get { return (string)ConfigurationParameterCache.Instance.GetParameter("O365.GraphApiAppId"); }
        }

        public string ExchangeOnlinePSAppId
        {
            get { return (string)ConfigurationParameterCache.Instance.GetParameter("O365.ExchangeOnlinePSAppId"); }
        }

        public TraceConfigurationSettings TraceSettings
        {
            get { return traceSettings; }
        }

        public static M365ConfigurationSettings Instance
        {
            get { return instance; }
        }

        private static readonly M365ConfigurationSettings instance = new M365ConfigurationSettings(M365SettingsSection.Instance);
    }
}
