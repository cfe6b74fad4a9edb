/*
 * Binds the maxRunspaces and autodiscoveryServiceUrl attributes of a configuration-file element to
 * typed properties; each getter reads the base indexer and casts the value.
 */
namespace Daldalio.Adaxes.Adsi.Exchange;

using System.Configuration;

/// <summary>
/// Exchange Online PowerShell settings of the service configuration file.
/// </summary>
public class ExchangeOnlinePowerShellSettingsElement : ConfigurationElement
{
    /// <summary>
    /// An absent attribute yields the declared default 10, so this cast does not meet null.
    /// </summary>
    [ConfigurationProperty( "maxRunspaces", DefaultValue = 10 )]
    public int MaxRunspaceNumber
    {
        get => ( int ) this[ "maxRunspaces" ];
        set => this[ "maxRunspaces" ] = value;
    }

    [ConfigurationProperty( "autodiscoveryServiceUrl", DefaultValue = "https://autodiscover-s.outlook.com/autodiscover/autodiscover.svc" )]
    public string AutodiscoveryServiceUrl
    {
        get => ( string ) this[ "autodiscoveryServiceUrl" ];
        set => this[ "autodiscoveryServiceUrl" ] = value;
    }
}
