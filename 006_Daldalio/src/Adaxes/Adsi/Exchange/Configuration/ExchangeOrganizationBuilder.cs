/*
 * Supplies the data for an ExchangeOrganization. The parameterless constructor creates an
 * unavailable placeholder with an empty DN, whose organization loads empty collections.
 * BuildObject ignores the parent, because an organization is the root.
 */
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal abstract class ExchangeOrganizationBuilder : ExchangeConfigurationObjectBuilder
{
    private readonly bool isUnavailable;

    protected ExchangeOrganizationBuilder(DN dn) : base(dn)
    {
    }

    protected ExchangeOrganizationBuilder() : base(new DN())
    {
        isUnavailable = true;
    }

    public abstract ExchangeOrganization BuildObject();

    public sealed override ExchangeConfigurationObject BuildObject(ExchangeConfigurationObject parentObject)
    {
        return BuildObject();
    }

    public bool IsUnavailable
    {
        get
        {
            return isUnavailable;
        }
    }
}
