/*
 * Base for Exchange configuration objects such as mailbox databases. The constructor copies the
 * DN, GUID and description out of a builder, and each subclass supplies its Organization.
 * BuildObjectReference turns the object into a reference with a prefilled search result, so the
 * organization display name and description travel with it. BuildAdsPath adds a replica server
 * only for on-premise organizations.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;

#nullable enable

namespace Daldalio.Adaxes.Adsi.Exchange.Configuration;

internal abstract class ExchangeConfigurationObject
{
    /// <summary>
    /// Attribute name under which BuildObjectReference stores the organization display name in the
    /// prefilled search result.
    /// </summary>
    public const string ExchangeOrganizationPropertyName = "adm-CustomAttributeText1";

    protected ExchangeConfigurationObject(ExchangeConfigurationObjectBuilder objectBuilder)
    {
        dn = objectBuilder.DN;
        objectGuid = objectBuilder.ObjectGuid;
        description = objectBuilder.Description;
    }

    public string Description => description;

    /// <summary>
    /// For example, Name "DB01" in an organization displayed as "Org1" gives "DB01 (Org1)".
    /// </summary>
    public virtual string DisplayName => Name + " (" + Organization.DisplayName + ")";

    public DN DN => new(dn);

    /// <summary>
    /// Value of the leaf component of the stored DN.
    /// </summary>
    public string Name => dn.Leaf.Value;

    public Guid ObjectGuid => objectGuid;

    public abstract ExchangeOrganization Organization { get; }

    public virtual AdmObjectReference BuildObjectReference()
    {
        AdmObjectReference objectReference;
        // An empty GUID means the builder had no objectGuid, so the reference is made from the DN
        // instead.
        if (objectGuid == Guid.Empty)
        {
            objectReference = AdmObjectReference.CreateFromDN(dn.ToString());
        }
        else
        {
            objectReference = AdmObjectReference.CreateFromGuid(objectGuid);
        }

        AdmSearchResult searchResult = new(BuildAdsPath());
        searchResult.Properties.Add(new AdmSearchResultProperty(ExchangeOrganizationPropertyName, ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new object[] { Organization.DisplayName }));
        // The description is added only when it is non-empty, so callers can't tell an absent
        // description from an empty one.
        if (!string.IsNullOrEmpty(description))
        {
            searchResult.Properties.Add(new AdmSearchResultProperty("description", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, new object[] { description }));
        }
        objectReference.SearchResult = searchResult;
        return objectReference;
    }

    protected internal AdsPath BuildAdsPath()
    {
        string? replicaServer = null;
        // Exchange Online objects get a null server, so their path carries only the DN.
        if (Organization.Location == ExchangeLocation.OnPremise)
        {
            replicaServer = AdsiHelper.GetObjectReplicaServerName(dn);
        }
        return new(replicaServer, dn.ToString());
    }

    private readonly Guid objectGuid;
    private readonly DN dn;
    private readonly string? description;
}
