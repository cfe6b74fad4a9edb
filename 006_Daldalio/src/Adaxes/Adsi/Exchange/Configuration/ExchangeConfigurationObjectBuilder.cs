/*
 * Gathers the DN, GUID and description that ExchangeConfigurationObject needs. It can take them
 * from a bare DN, a directory search result, or a PowerShell property set. GUID and description
 * stay settable, so callers can fill them after construction. Subclasses add their own fields and
 * create the object with BuildObject, given its parent object.
 */
using System;

using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;

#nullable enable

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal abstract class ExchangeConfigurationObjectBuilder
{
    protected ExchangeConfigurationObjectBuilder(DN dn)
    {
        this.dn = dn;
    }

    protected ExchangeConfigurationObjectBuilder(AdmSearchResult searchResult)
    {
        dn = new DN(searchResult.AdsPath.DN);
        // Without objectGuid the GUID stays Guid.Empty, which makes BuildObjectReference fall back
        // to a DN-based reference.
        if (searchResult.Properties.Contains("objectGuid"))
        {
            // The attribute value is cast to a byte array, so it must be the 16-byte binary GUID.
            objectGuid = new Guid((byte[])searchResult.Properties["objectGuid"].Value);
        }
        if (searchResult.Properties.Contains("description"))
        {
            description = (string)searchResult.Properties["description"].Value;
        }
    }

    protected ExchangeConfigurationObjectBuilder(ConfigurationObjectPropertySet propertySet)
    {
        dn = new DN(propertySet.DistinguishedName);
        objectGuid = propertySet.Guid;
        description = propertySet.Description;
    }

    public DN DN => dn;

    public Guid ObjectGuid { get => objectGuid; set => objectGuid = value; }

    public string? Description { get => description; set => description = value; }

    public abstract ExchangeConfigurationObject BuildObject(ExchangeConfigurationObject parentObject);

    private readonly DN dn;
    private Guid objectGuid;
    private string? description;
}
