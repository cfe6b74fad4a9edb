/*
 * Non-pipelined directory class for the business unit queries container. GetBusinessUnitMembers
 * reads member GUIDs stored as binary values on a bound business unit. FindBusinessUnitMembers
 * starts a member search on that unit. Both bind the unit by path through
 * AdmBusinessUnitQueriesHelper.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Metadata;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;

namespace Daldalio.Adaxes.BusinessUnits;

[DirectoryObjectType("adm-BusinessUnitQueries")]
public class AdmBusinessUnitQueries : AdmContainer, IAdmBusinessUnitQueries2
{
    public AdmBusinessUnitQueries()
    {
    }

    public AdmBusinessUnitQueries(AdmObjectInfo objectInfo, AdmSearchResult entry)
        : base(objectInfo, entry)
    {
    }

    public Guid[] GetBusinessUnitMembers(string businessUnitPathArg)
    {
        Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(businessUnitPathArg, "businessUnitPathArg");

        // Each attribute value becomes one Guid, so each value must be 16 bytes for the Guid
        // constructor. A missing or empty attribute gives an empty array.
        byte[][] guidBytes = AdsiHelper.GetAttributeValues<byte[]>(
            (IAdmObject)AdmBusinessUnitQueriesHelper.GetBusinessUnit(this, businessUnitPathArg),
            "adm-BusinessUnitMembersGuid", false);
        if (guidBytes == null || guidBytes.Length == 0)
        {
            return Array.Empty<Guid>();
        }

        return Array.ConvertAll(guidBytes, guidBytes => new Guid(guidBytes));
    }

    public object FindBusinessUnitMembers(string businessUnitPathArg)
    {
        Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(businessUnitPathArg, "businessUnitPathArg");

        var businessUnit = AdmBusinessUnitQueriesHelper.GetBusinessUnit(this, businessUnitPathArg);
        return businessUnit.FindMembers();
    }

    public override AdmObjectTypeInfo ObjectTypeInfo
    {
        get
        {
            return objectTypeInfo;
        }
    }

    /// <summary>
    /// Links this type to its pipelined counterpart and interface.
    /// </summary>
    private static readonly AdmObjectTypeInfo objectTypeInfo =
        new AdmObjectTypeInfo(typeof(AdmBusinessUnitQueriesPipelined),
            typeof(IAdmBusinessUnitQueries));

    /// <summary>
    /// Wraps this object in the pipelined class.
    /// </summary>
    protected override AdmObjectPipelined CreatePipelinedObject()
    {
        return new AdmBusinessUnitQueriesPipelined(this);
    }
}
