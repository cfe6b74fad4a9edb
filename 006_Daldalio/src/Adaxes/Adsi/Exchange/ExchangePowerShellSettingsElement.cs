/*
 * Holds Exchange PowerShell settings read from an application configuration section, including
 * runspace limits, remoting settings, tracing and online options. The allowed remote servers list
 * is served as a cached clone of the stored collection, so callers edit the clone. IsModified
 * reports edits to that clone. Serializing and unmerging first write the clone back into the
 * stored property, so saving picks up those edits.
 */
namespace Daldalio.Adaxes.Adsi.Exchange;

using System;
using System.ComponentModel;
using System.Configuration;
using System.Xml;
using Daldalio.Adaxes.Utils.Tracing;

public class ExchangePowerShellSettingsElement : ConfigurationElement
{
    /// <summary>
    /// Cached clone of the stored allowedRemoteServers value; stays null until AllowedRemoteServers
    /// is first read.
    /// </summary>
    private CommaDelimitedStringCollection? allowedRemoteServers;


    /// <summary>
    /// Writes the clone back through the private setter only when it has been edited, so an unread
    /// or unchanged list leaves the stored value alone.
    /// </summary>
    private void EnsureCollectionsAreCommited()
    {
        if( allowedRemoteServers?.IsModified == true )
            AllowedRemoteServers = allowedRemoteServers;
    }



    /// <summary>
    /// Edits to the clone do not touch the stored property, so the base check alone would miss
    /// them.
    /// </summary>
    protected override bool IsModified()
    {
        if( allowedRemoteServers != null && allowedRemoteServers.IsModified )
            return true;

        return base.IsModified();
    }

    protected override bool SerializeElement( XmlWriter writer, bool serializeCollectionKey )
    {
        EnsureCollectionsAreCommited();

        return base.SerializeElement( writer, serializeCollectionKey );
    }

    /// <summary>
    /// Commits both elements first, so the comparison against the parent uses each list's current
    /// contents rather than its stored value.
    /// </summary>
    protected override void Unmerge( ConfigurationElement sourceElement, ConfigurationElement parentElement, ConfigurationSaveMode saveMode )
    {
        var self = sourceElement as ExchangePowerShellSettingsElement;
        var parent = parentElement as ExchangePowerShellSettingsElement;

        self?.EnsureCollectionsAreCommited();
        parent?.EnsureCollectionsAreCommited();

        base.Unmerge( sourceElement, parentElement, saveMode );
    }



    [ConfigurationProperty( "maxCommandExecutionTimeSec", DefaultValue = 900 ), Obsolete( "The parameter is not used." )]
    public int MaxCommandExecutionTimeSec
    {
        get => ( int ) this[ "maxCommandExecutionTimeSec" ];
        set => this[ "maxCommandExecutionTimeSec" ] = value;
    }

    [ConfigurationProperty( "maxRunspaces", DefaultValue = 10 )]
    public int MaxRunspaceNumber
    {
        get => ( int ) this[ "maxRunspaces" ];
        set => this[ "maxRunspaces" ] = value;
    }

    [ConfigurationProperty( "defaultRemotingSettings" )]
    public ExchangePowerShellRemotingSettingsElement DefaultRemotingSettings
    {
        get => ( ExchangePowerShellRemotingSettingsElement ) this[ "defaultRemotingSettings" ];
        set => this[ "defaultRemotingSettings" ] = value;
    }

    [ConfigurationProperty( "serversRemotingSettings" )]
    public ExchangePowerShellServerSettingsElementCollection ServersRemotingSettings =>
        ( ExchangePowerShellServerSettingsElementCollection ) this[ "serversRemotingSettings" ];


    [ConfigurationProperty( "allowedRemoteServers", IsDefaultCollection = false ),
        ConfigurationCollection( typeof( CommaDelimitedStringCollection ) ),
        TypeConverter( typeof( CommaDelimitedStringCollectionConverter ) )]
    public CommaDelimitedStringCollection AllowedRemoteServers
    {
        get
        {
            if( allowedRemoteServers == null )
            {
                // A missing value becomes an empty collection, so the getter never returns null.
                var ids = ( CommaDelimitedStringCollection? ) this[ "allowedRemoteServers" ];
                if( ids == null )
                    ids = new CommaDelimitedStringCollection();

                // Cloning keeps the stored collection unchanged until EnsureCollectionsAreCommited
                // copies edits back.
                allowedRemoteServers = ids.Clone();
            }

            return allowedRemoteServers;
        }
        // Used only by EnsureCollectionsAreCommited to store the edited clone.
        private set => this[ "allowedRemoteServers" ] = value;
    }


    [ConfigurationProperty( "trace" )]
    public TraceConfigurationElement Trace
    {
        get => ( TraceConfigurationElement ) this[ "trace" ];
        set => this[ "trace" ] = value;
    }

    [ConfigurationProperty( "online" )]
    public ExchangeOnlinePowerShellSettingsElement Online
    {
        get => ( ExchangeOnlinePowerShellSettingsElement ) this[ "online" ];
        set => this[ "online" ] = value;
    }
}
