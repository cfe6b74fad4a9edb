/*
 * Walks an organization tree and collects its objects into a dictionary keyed by ObjectGuid.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;


internal class CreateGuid2ObjectMapVisitor : ExchangeOrganizationVisitor
{
    public Dictionary<Guid, ExchangeConfigurationObject> Result => result;

    protected override bool VisitObject(ExchangeConfigurationObject configurationObject)
    {
        // Objects whose ObjectGuid is Guid.Empty are left out, and for a repeated GUID the first
        // object visited is kept.
        if (configurationObject.ObjectGuid != Guid.Empty
            && !result.ContainsKey(configurationObject.ObjectGuid))
        {
            result.Add(configurationObject.ObjectGuid, configurationObject);
        }
        return true;
    }

    private readonly Dictionary<Guid, ExchangeConfigurationObject> result = new();
}
