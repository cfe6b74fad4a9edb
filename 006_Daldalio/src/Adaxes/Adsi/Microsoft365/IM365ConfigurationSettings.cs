/*
 * Read-only settings for the Microsoft 365 code: two refresh periods, Exchange services to ignore,
 * a warning switch, two application IDs and trace settings.
 */
#nullable enable
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

internal interface IM365ConfigurationSettings
{
    TimeSpan StampExchangePropertiesPeriod { get; }
    TimeSpan UpdateTenantDataPeriod { get; }
    IList<string> IgnoreExchangeServices { get; }
    bool SuppressDirSyncedPropsUpdateWarnings { get; }
    string GraphApiAppId { get; }
    string ExchangeOnlinePSAppId { get; }
    TraceConfigurationSettings TraceSettings { get; }
}
