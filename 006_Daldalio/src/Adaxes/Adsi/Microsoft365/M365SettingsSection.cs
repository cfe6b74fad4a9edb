/*
 * Reads Microsoft 365 settings from a configuration section at a fixed path. Callers reach it
 * through the static Instance, then read the top container RDN, which falls back to its default
 * when absent, and the nested trace element.
 */
using System.Configuration;

using Daldalio.Adaxes.Utils.Tracing;

namespace Daldalio.Adaxes.Adsi.Microsoft365;

/// <summary>
/// Microsoft 365 settings
/// </summary>
public class M365SettingsSection : ConfigurationSection
{
    #region static content

    public const string SectionPath = "daldalio.adaxes/office365";

    /// <summary>
    /// The cast yields null when no section is registered under SectionPath.
    /// </summary>
    public static M365SettingsSection Instance => ( M365SettingsSection ) ConfigurationManager.GetSection( SectionPath );

    #endregion

    /// <summary>
    /// Default value is "CN=Office 365".
    /// </summary>
    [ConfigurationProperty( "topContainerRdn", IsRequired = false, DefaultValue = "CN=Office 365" )]
    public string TopContainerRdn
    {
        get => ( string ) this["topContainerRdn"];
        set => this["topContainerRdn"] = value;
    }

    [ConfigurationProperty( "trace" )]
    public TraceConfigurationElement Trace
    {
        get => ( TraceConfigurationElement ) this["trace"];
        set => this["trace"] = value;
    }
}
