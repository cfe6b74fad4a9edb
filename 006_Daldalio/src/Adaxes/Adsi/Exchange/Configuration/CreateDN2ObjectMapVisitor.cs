/*
 * Walks an organization tree and collects its objects into a dictionary keyed by DN.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal class CreateDN2ObjectMapVisitor : ExchangeOrganizationVisitor
{
    public Dictionary<DN, ExchangeConfigurationObject> Result => result;

    protected override bool VisitObject(ExchangeConfigurationObject configurationObject)
    {
        // When a DN repeats, the first object visited is kept.
        if (!result.ContainsKey(configurationObject.DN))
        {
            result.Add(configurationObject.DN, configurationObject);
        }
        return true;
    }

    private readonly Dictionary<DN, ExchangeConfigurationObject> result = [];
}
