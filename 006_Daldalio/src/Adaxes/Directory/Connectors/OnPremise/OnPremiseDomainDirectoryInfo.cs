/*
 * Serializable holder of on-premise domain details added to DomainDirectoryInfo: the NetBIOS name,
 * infrastructure info, configuration and schema naming contexts, and whether Exchange is
 * installed. Each property reads and writes its own field without validation.
 */
using System;
using Daldalio.Adaxes.Directory.Configuration;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise;

[Serializable]
internal class OnPremiseDomainDirectoryInfo : DomainDirectoryInfo
{
    /// <summary>
    /// The reference fields get no initial value and stay null until assigned.
    /// </summary>
    private string netbiosName;
    private OnPremiseDomainInfrastructureInfo infrastructureInfo;
    private string configNamingContext;
    private string schemaNamingContext;
    private bool exchangeInstalled;

    public string NetbiosName
    {
        get => netbiosName;
        set => netbiosName = value;
    }

    public OnPremiseDomainInfrastructureInfo InfrastructureInfo
    {
        get => infrastructureInfo;
        set => infrastructureInfo = value;
    }

    public string ConfigNamingContext
    {
        get => configNamingContext;
        set => configNamingContext = value;
    }

    public string SchemaNamingContext
    {
        get => schemaNamingContext;
        set => schemaNamingContext = value;
    }

    public bool ExchangeInstalled
    {
        get => exchangeInstalled;
        set => exchangeInstalled = value;
    }
}
