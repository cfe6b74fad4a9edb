namespace Daldalio.Adaxes.Adsi.Exchange;

using System;
using System.ComponentModel;
using System.Configuration;

/// <summary>
/// Exchange settings of the service configuration file.
/// </summary>
public class ExchangeSettingsSection : ConfigurationSection
{
    /// <summary>
    /// The section is looked up by this name through ConfigurationManager.
    /// </summary>
    public const string SectionPath = "daldalio.adaxes/exchangeSettings";

    /// <summary>
    /// Returns null when the section is absent from configuration.
    /// </summary>
    public static ExchangeSettingsSection Instance => ( ExchangeSettingsSection ) ConfigurationManager.GetSection( SectionPath );

    /// <summary>
    /// How often organizations whose configuration cannot be read over LDAP are compared for
    /// changes.
    /// </summary>
    [ConfigurationProperty( "checkLdapNotAccessibleOrganizationModificationsInterval", DefaultValue = "00:10:00" )]
    public TimeSpan CheckLdapNotAccessibleOrganizationModificationsInterval
    {
        get => ( TimeSpan ) this[ "checkLdapNotAccessibleOrganizationModificationsInterval" ];
        set => this[ "checkLdapNotAccessibleOrganizationModificationsInterval" ] = value;
    }

    [ConfigurationProperty( "powerShell" )]
    public ExchangePowerShellSettingsElement PowerShellSettings
    {
        get => ( ExchangePowerShellSettingsElement ) this[ "powerShell" ];
        set => this[ "powerShell" ] = value;
    }

    /// <summary>
    /// Forests whose Exchange organizations are not read.
    /// </summary>
    [ConfigurationProperty( "ignoredForestNames", IsDefaultCollection = false ),
        ConfigurationCollection( typeof( CommaDelimitedStringCollection ) ),
        TypeConverter( typeof( CommaDelimitedStringCollectionConverter ) )]
    public CommaDelimitedStringCollection IgnoredForestNames
    {
        get
        {
            var names = ( CommaDelimitedStringCollection? ) this[ "ignoredForestNames" ];
            if( names == null )
            {
                names = new CommaDelimitedStringCollection();
                this[ "ignoredForestNames" ] = names;
            }
            return names;
        }
    }
}
