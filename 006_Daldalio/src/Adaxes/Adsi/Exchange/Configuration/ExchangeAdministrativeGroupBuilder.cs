using System.Collections.Generic;

using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

/// <summary>
/// Builds an instance of ExchangeAdministrativeGroup.
/// </summary>
internal class ExchangeAdministrativeGroupBuilder : ExchangeConfigurationObjectBuilder
{
    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public DN OrganizationDn { get => organizationDN; set => organizationDN = value; }

    /// <summary>
    /// Undocumented property. 
    /// </summary>
    public IList<ExchangeServerBuilder> Servers => servers;

    /// <summary>
    ///     Initialize a new instance of the ExchangeAdministrativeGroupBuilder class.
    /// </summary>
    public ExchangeAdministrativeGroupBuilder(DN dn) : base(dn)
    {
    }

    //⌬
    // Build methods
    //⌬


    /// <summary>
    /// Undocumented method. 
    /// </summary>
    public override ExchangeConfigurationObject BuildObject(ExchangeConfigurationObject parentObject)
    {
        // A parent that is not an ExchangeOrganization throws InvalidCastException; a null parent
        // passes the cast and reaches the constructor as null.
        return BuildObject((ExchangeOrganization)parentObject);
    }

    /// <summary>
    /// Undocumented method. 
    /// </summary>
    public ExchangeAdministrativeGroup BuildObject(ExchangeOrganization organization)
    {
        // Each call builds a new group, and new servers from the current builder list.
        return new ExchangeAdministrativeGroup(this, organization);
    }

    //⌬
    // Internals
    //⌬

    private DN organizationDN;
    private readonly List<ExchangeServerBuilder> servers = [];
}
