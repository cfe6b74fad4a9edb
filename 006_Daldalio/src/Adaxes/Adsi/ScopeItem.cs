using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

#nullable disable
namespace Daldalio.Adaxes.Adsi;

/// <summary>
/// One item of an activity scope: a base object, how far below it the item reaches (Inheritance),
/// the kind of base object (Type) and whether the item includes or excludes what it covers.
/// ActivityScope sorts its items and lets the first item that matches an object decide.
/// </summary>
internal abstract class ScopeItem : ICloneable
{
    protected ScopeItem(bool exclude)
    {
        Exclude = exclude;
    }

    public bool Exclude { get; private set; }

    public abstract ADS_SCOPEENUM Inheritance { get; }

    public abstract ADM_SCOPEBASEOBJECTTYPE_ENUM Type { get; }

    public abstract object Clone();

    /// <summary>
    /// Returns those of <paramref name="dns"/> that this item covers, whatever its Exclude flag.
    /// </summary>
    public abstract ICollection<string> FilterByMembership(ICollection<string> dns, ActivityScopeCalculationContext context);

    /// <summary>
    /// Returns true when this item covers the object, whatever its Exclude flag.
    /// </summary>
    public abstract bool IsInScope(IAdmObject obj, ActivityScopeCalculationContext context);

    /// <summary>
    /// Returns a source of the objects this item covers.
    /// </summary>
    public abstract ISearchResultSource CreateMembersSearchResultSource(ClientContext clientContext);

    /// <summary>
    /// Returns true if the item can cover objects in the domain with the given fully qualified name.
    /// </summary>
    public abstract bool CanHaveObjectsInDomain(string domainName);

    /// <summary>
    /// Returns true if the item covers every object of the domain, false if it does not, null if
    /// that is not known.
    /// </summary>
    public abstract bool? IncludeAllObjectsInDomain(string domainName);

    /// <summary>
    /// Returns the item with the value references of its base object resolved against the object
    /// given. An item without value references is returned as it is.
    /// </summary>
    public virtual ScopeItem ResolveValueReferences(IAdmObject objectToResolveValueReferences)
    {
        return this;
    }

    /// <summary>
    /// Returns a copy of this item with the Exclude flag turned over.
    /// </summary>
    public ScopeItem Invert()
    {
        ScopeItem inverted = (ScopeItem)Clone();
        inverted.Exclude = !Exclude;
        return inverted;
    }

    /// <summary>
    /// Creates the item from the search result of a stored scope item (adm-ScopeBaseObjectGuid,
    /// adm-ScopeBaseObjectDomain, adm-ScopeExclude, adm-ScopeInheritance, adm-ScopeType).
    /// Returns null when the result names no base object.
    /// </summary>
    public static ScopeItem Create(AdmSearchResult searchResult)
    {
        ExceptionHelper.ThrowIfNull(searchResult, "searchResult");

        Guid? baseObjectGuid = AdmSearchResult.ExtractGuidValue(searchResult, "adm-ScopeBaseObjectGuid");
        if (baseObjectGuid == null || baseObjectGuid.Value == Guid.Empty)
        {
            return null;
        }
        string baseObjectDomain = (string)AdmSearchResult.ExtractValue(searchResult, "adm-ScopeBaseObjectDomain");
        bool exclude = Convert.ToBoolean(AdmSearchResult.ExtractValue(searchResult, "adm-ScopeExclude") ?? false);
        ADS_SCOPEENUM inheritance = (ADS_SCOPEENUM)Convert.ToInt32(
            AdmSearchResult.ExtractValue(searchResult, "adm-ScopeInheritance") ?? 0);
        ADM_SCOPEBASEOBJECTTYPE_ENUM type = (ADM_SCOPEBASEOBJECTTYPE_ENUM)Convert.ToInt32(
            AdmSearchResult.ExtractValue(searchResult, "adm-ScopeType") ?? 0);

        IAdmObject baseObject = AdsiHelper.BindToObjectByGuidAndDomain(baseObjectGuid.Value, baseObjectDomain,
            searchResult.AdsPath, "adm-ScopeBaseObjectDomain", null, false);
        return Create(baseObject, exclude, inheritance, type);
    }

    /// <summary>
    /// Creates the item from a stored scope item object.
    /// </summary>
    public static ScopeItem Create(IAdmActivityScopeItem scopeItem)
    {
        ExceptionHelper.ThrowIfNull(scopeItem, "scopeItem");

        IAdmObject baseObject = (IAdmObject)scopeItem.BaseObject;
        return Create(baseObject, scopeItem.Exclude, scopeItem.Inheritance, scopeItem.Type);
    }

    /// <summary>
    /// Only the item that covers one object alone (base inheritance) has a class in the build;
    /// the items that reach below their base object are refused.
    /// </summary>
    private static ScopeItem Create(IAdmObject baseObject, bool exclude, ADS_SCOPEENUM inheritance,
        ADM_SCOPEBASEOBJECTTYPE_ENUM type)
    {
        if (baseObject != null && inheritance == ADS_SCOPEENUM.ADS_SCOPE_BASE)
        {
            return new SpecificObjectScopeItem(baseObject.AsNonPipelined().ObjectInfo.DN, exclude);
        }
        throw new NotSupportedException(string.Format(
            "Scope items of type {0} with inheritance {1} are not supported.", type, inheritance));
    }
}
