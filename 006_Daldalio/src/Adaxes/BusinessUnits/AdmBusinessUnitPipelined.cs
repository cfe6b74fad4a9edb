/*
 * Exposes a business unit through the pipelined object layer as a COM-visible class. Property
 * reads and writes go through Get and Put on this object. Membership, rule and column-settings
 * work is handed to AdmBusinessUnitHelper with this object as the rules holder, so helper results
 * use its client context and pipelined flag. The account used to resolve value references is
 * copied from the wrapped object at construction and passed to rule deserialization.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.Utils;

namespace Daldalio.Adaxes.BusinessUnits;

[System.Runtime.InteropServices.ComVisible(true)]
public class AdmBusinessUnitPipelined : AdmContainerPipelined, IBusinessUnit
{
    /// <summary>
    /// Stored as received; the property getter converts it to this object's pipelined mode on each
    /// read.
    /// </summary>
    private IAdmTop userToResolveValueReferences;
    
    public AdmBusinessUnitPipelined(AdmBusinessUnit nonPipelinedObject)
        : base(nonPipelinedObject)
    {
        // A null wrapped object leaves the account unset.
        if (nonPipelinedObject != null)
        {
            this.userToResolveValueReferences = nonPipelinedObject.UserToResolveValueReferences;
        }
    }

    public string UnitName
    {
        get
        {
            return ((IAdmBusinessUnit)this.NonPipelinedObject).UnitName;
        }
    }

    public string Description
    {
        get
        {
            return this.Get("description") as string;
        }
        set
        {
            this.Put("description", value);
        }
    }

    public IAdmTop UserToResolveValueReferences
    {
        get
        {
            // Converted on read to match this object's Pipelined flag.
            return (IAdmTop)AdsiHelper.GetPipelined(this.userToResolveValueReferences, this.Pipelined);
        }
        set
        {
            // The given object is replaced by the user taken from an access token built from its
            // SID, and null clears the value.
            this.userToResolveValueReferences = AdmBusinessUnitHelper.GetUserAccountToResolveValueReferences(value);
        }
    }

    public IAdmBusinessUnitMembershipRules GetMembershipRules()
    {
        byte[] rulesData = null;

        try
        {
            // A missing attribute leaves rulesData null, which deserializes into an empty rule
            // collection. Any other COM error propagates.
            rulesData = this.Get("adm-BusinessUnitMembershipRules") as byte[];
        }
        catch (System.Runtime.InteropServices.COMException e)
        {
            if (e.ErrorCode != Interop.ComHresult.E_ADS_PROPERTY_NOT_FOUND)
                throw;
        }

        // Passing this object as rules holder gives the rules its client context and pipelined
        // flag.
        return AdmBusinessUnitHelper.DeserializeMembershipRules(this, (IAdmObject)this.userToResolveValueReferences,
            rulesData);
    }

    public void SetMembershipRules(IAdmBusinessUnitMembershipRules membershipRules)
    {
        // Rules are serialized to XML bytes, and null rules give null.
        this.Put("adm-BusinessUnitMembershipRules", AdmBusinessUnitHelper.SerializeMembershipRules(membershipRules));
    }

    public IAdmBusinessUnitMembers Members()
    {
        return AdmBusinessUnitHelper.GetMembers((IAdmBusinessUnit)this);
    }

    public bool IsMember(IAdmTop member)
    {
        return AdmBusinessUnitHelper.IsMember(this, member);
    }

    public IAdmBusinessUnitMembershipRules GetMembershipRulesEx(bool resolveValueReferencesArg, out string[] warningsArg)
    {
        // Warnings remain null when references are not resolved.
        warningsArg = null;
        IAdmBusinessUnitMembershipRules rules = this.GetMembershipRules();

        if (resolveValueReferencesArg)
        {
            return AdmBusinessUnitHelper.ResolveValueReferences(this, rules,
                out warningsArg);
        }
        else
        {
            return rules;
        }
    }

    /// <summary>
    /// Uses the supplied rules rather than the ones stored on this object.
    /// </summary>
    public object[] GetMemberGuids(IAdmBusinessUnitMembershipRules rulesArg)
    {
        ExceptionHelper.ThrowIfNull(rulesArg, "rulesArg");
        return AdmBusinessUnitHelper.GetMemberListBuilder((IAdmObject)this, rulesArg, System.Threading.CancellationToken.None).BuildMemberGuids();
    }

    public IAdmColumnSettings GetColumnSettings()
    {
        return AdmBusinessUnitHelper.ReadColumnSettings(this);
    }

    public void SetColumnSettings(IAdmColumnSettings settingsArg)
    {
        AdmBusinessUnitHelper.WriteColumnSettings(this, settingsArg);
    }

    /// <summary>
    /// Searches with the rules stored on the unit, while FindMembers2 searches with caller-supplied
    /// rules.
    /// </summary>
    public object FindMembers()
    {
        Daldalio.Adaxes.Adsi.Search.SearchParameters searchParams =
            AdmBusinessUnitHelper.GetFindMembersSearchParams(this, null);
        return new Daldalio.Adaxes.Adsi.Search.AdmDirectorySearchPipelined(searchParams,
            this.ObjectInfo.ClientContext);
    }
    
    public object FindMembers2(IAdmBusinessUnitMembershipRules rulesArg)
    {
        ExceptionHelper.ThrowIfNull(rulesArg, "rulesArg");
        Daldalio.Adaxes.Adsi.Search.SearchParameters searchParams =
            AdmBusinessUnitHelper.GetFindMembersSearchParams(this, rulesArg);
        return new Daldalio.Adaxes.Adsi.Search.AdmDirectorySearchPipelined(searchParams,
            this.ObjectInfo.ClientContext);
    }

    public ICollection<string> FilterByMembership(ICollection<string> dns)
    {
        if (dns == null)
            throw new System.ArgumentNullException("dns");
            
        return AdmBusinessUnitHelper.FilterByMembership(this, dns);
    }

    public bool CanHaveObjectsInDomain(string domainName)
    {
        // Null or empty domain names are rejected before any rule is read.
        Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");
        
        return AdmBusinessUnitHelper.CanHaveObjectsInDomain(this, domainName);
    }
}
