using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

/// <summary>
/// Undocumented class. 
/// </summary>
internal sealed class BuildExchangeConfigurationContext
{
    /// <summary>
    /// Undocumented method. 
    /// </summary>
    public BuildExchangeConfigurationContext(AdsPath exchangeConfigurationContainerPath)
    {
        // The maps and the database list start empty and are filled by callers through the exposed
        // interfaces. Keys are DNs, so adding an existing DN through IDictionary.Add throws. The
        // indexer instead replaces the earlier builder for that DN.
        this.exchangeConfigurationContainerPath = exchangeConfigurationContainerPath;
    }

    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public AdsPath ExchangeConfigurationContainerPath => this.exchangeConfigurationContainerPath;

    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public IDictionary<DN, OnPremiseExchangeOrganizationBuilder> Organizations => this.organizations;

    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public IDictionary<DN, ExchangeAdministrativeGroupBuilder> AdministrativeGroups => this.administrativeGroups;

    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public IDictionary<DN, ExchangeServerBuilder> Servers => this.servers;

    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public IList<ExchangeMailboxDatabaseBuilder> MailboxDatabases => this.mailboxDatabases;

    /// <summary>
    /// Exchange service path
    /// </summary>
    private readonly AdsPath exchangeConfigurationContainerPath;

    /// <summary>
    /// [DN -> ExchangeOrganization] map 
    /// </summary>
    private readonly Dictionary<DN, OnPremiseExchangeOrganizationBuilder> organizations = [];

    /// <summary>
    /// [DN -> ExchangeAdministrativeGroup] map 
    /// </summary>
    private readonly Dictionary<DN, ExchangeAdministrativeGroupBuilder> administrativeGroups = [];

    /// <summary>
    /// [DN -> ExchangeServer] map 
    /// </summary>
    private readonly Dictionary<DN, ExchangeServerBuilder> servers = [];

    /// <summary>
    /// List of all mailbox databases.
    /// </summary>
    private readonly List<ExchangeMailboxDatabaseBuilder> mailboxDatabases = [];
}
