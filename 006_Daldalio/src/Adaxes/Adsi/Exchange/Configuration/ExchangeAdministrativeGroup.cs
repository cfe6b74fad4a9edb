using System.Collections.ObjectModel;
using System.Linq;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

/// <summary>
/// Represents an Exchange administrative group object.
/// </summary>
internal class ExchangeAdministrativeGroup : ExchangeConfigurationObject
{
    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public override ExchangeOrganization Organization => this.organization;

    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public ReadOnlyCollection<ExchangeServer> Servers => this.servers;

    public bool IsLegacyGroup
    {
        get
        {
            // True for every group whose leaf name differs from this fixed name, compared without
            // regard to case; only that exact leaf makes a group non-legacy.
            return !System.StringComparer.OrdinalIgnoreCase.Equals("Exchange Administrative Group (FYDIBOHF23SPDLT)", DN.Leaf.Value);
        }
    }

    //⌬
    // Exchange Service Utilities
    //⌬

    /// <summary>
    /// Checks whether an Exchange administrative group contains at least
    /// one server of the specified version.
    /// </summary>
    /// <param name="version">Exchange version.</param>
    /// <returns>True if a server is found, False otherwise.</returns>
    public bool ContainsServerOfVersion(ADM_EXCHANGE_VERSION version)
    {
        // An empty group returns false.
        return servers.Any(x => x.Version == version);
    }

    /// <summary>
    /// Checks whether an Exchange administrative group contains at least
    /// one server of the specified version or later.
    /// </summary>
    /// <param name="version">Exchange version.</param>
    /// <returns>True if a server is found, False otherwise.</returns>
    public bool ContainsServerOfVersionOrLater(ADM_EXCHANGE_VERSION version)
    {
        // The comparison uses the underlying enum values, so "later" means a larger value.
        return servers.Any(x => x.Version >= version);
    }

    /// <summary>
    ///     Initialize a new instance of the ExchangeAdministrativeGroup.
    /// </summary>
    /// <param name="objectBulder">Undocumented parameter.</param>
    /// <param name="organization">Undocumented parameter.</param>
    public ExchangeAdministrativeGroup(ExchangeAdministrativeGroupBuilder objectBulder, ExchangeOrganization organization) : base(objectBulder)
    {
        this.organization = organization;

        // Servers are built with this group, still under construction, as their parent, in the
        // builders' order. The list is sized to match the builder count.
        var serverDirectories = new System.Collections.Generic.List<ExchangeServer>(objectBulder.Servers.Count);
        foreach (ExchangeServerBuilder eachServer in objectBulder.Servers)
        {
            ExchangeServer server = eachServer.BuildObject(this);
            serverDirectories.Add(server);
        }

        // The read-only wrapper keeps Servers from being changed by callers.
        servers = serverDirectories.AsReadOnly();
    }

    //⌬
    // Internals
    //⌬

    private readonly ExchangeOrganization organization;
    private readonly ReadOnlyCollection<ExchangeServer> servers;
}
