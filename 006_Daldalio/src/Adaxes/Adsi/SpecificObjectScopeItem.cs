/*
 * Scope item covering exactly one directory object, identified by its DN, with base-level
 * inheritance so no children are included. Membership filtering, in-scope checks and domain checks
 * all compare against that single DN, and the member search is a base-scope search on the object
 * itself through the connector for its server.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;

#nullable disable
namespace Daldalio.Adaxes.Adsi;

internal class SpecificObjectScopeItem : ScopeItem
{
    private readonly DN objectDN;

    public override ADS_SCOPEENUM Inheritance => ADS_SCOPEENUM.ADS_SCOPE_BASE;

    public override ADM_SCOPEBASEOBJECTTYPE_ENUM Type => ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_CONTAINER;

    public SpecificObjectScopeItem(DN objectDN, bool exclude)
        : base(exclude)
    {
        if (objectDN == null)
        {
            throw new ArgumentNullException("objectDN");
        }
        this.objectDN = objectDN;
    }

    public override object Clone()
    {
        return new SpecificObjectScopeItem(objectDN, base.Exclude);
    }

    public override ICollection<string> FilterByMembership(ICollection<string> dns, ActivityScopeCalculationContext context)
    {
        // At most one DN is returned: the first input whose parsed DN equals the stored one, so
        // duplicates in the input yield a single entry.
        List<string> matchingDns = new List<string>(1);
        foreach (string dn in dns)
        {
            if (objectDN.Equals(new DN(dn)))
            {
                matchingDns.Add(dn);
                break;
            }
        }
        return matchingDns;
    }

    public override bool IsInScope(IAdmObject obj, ActivityScopeCalculationContext context)
    {
        if (obj == null)
        {
            throw new ArgumentNullException("obj");
        }
        // Objects whose path is not DN-based never match.
        if (obj.ObjectInfo.Path.PathType != AdsPathType.DN)
        {
            return false;
        }
        return obj.ObjectInfo.DN.Equals(objectDN);
    }

    public override ISearchResultSource CreateMembersSearchResultSource(ClientContext clientContext)
    {
        try
        {
            // Binds the object by DN to learn which server holds it, then asks that server's
            // connector for a result source limited to the object itself.
            IAdmObject admObject = AdmObjectBinder.BindToObject(new AdsPath("Adaxes", null, objectDN.ToString()), null, pipelined: false);
            string server = admObject.ObjectInfo.Path.Server;
            IDirectoryConnector connector = DirectoryConnectorProvider.Instance.GetConnector(server);
            DirectoryConnectorOperationContext operationContext = new DirectoryConnectorOperationContext
            {
                DNRecover = new AdmObjectDNRecover(admObject),
                ClientContext = clientContext
            };
            ISearchResultSource searchResultSource = connector.CreateSearchResultSource(admObject.ObjectInfo.Path, operationContext);
            searchResultSource.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_BASE;
            return searchResultSource;
        }
        catch (COMException)
        {
        }
        return new EmptySearchResultSource(clientContext);
    }

    public override bool CanHaveObjectsInDomain(string domainName)
    {
        // Case-insensitive comparison of the object's domain, derived from its DN, with the given
        // name.
        string objectDomain = AdsiHelper.GetObjectDomain(objectDN);
        return StringComparer.OrdinalIgnoreCase.Equals(objectDomain, domainName);
    }

    public override bool? IncludeAllObjectsInDomain(string domainName)
    {
        // A single object never stands for a whole domain, so the answer is always false.
        return false;
    }
}
