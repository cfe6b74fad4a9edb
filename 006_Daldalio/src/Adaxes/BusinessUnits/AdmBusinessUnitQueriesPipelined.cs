/*
 * Pipelined counterpart of the business unit queries container. Member GUIDs are read by the
 * wrapped non-pipelined object. Member searches bind the business unit and switch it to pipelined
 * form first, so the search runs through the pipelined FindMembers.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.BusinessUnits;

[System.Runtime.InteropServices.ComVisible(true)]
public class AdmBusinessUnitQueriesPipelined : AdmContainerPipelined, IAdmBusinessUnitQueries2
{
    public AdmBusinessUnitQueriesPipelined(AdmBusinessUnitQueries nonPipelinedObject)
        : base(nonPipelinedObject)
    {
    }

    public System.Guid[] GetBusinessUnitMembers(string businessUnitPathArg)
    {
        // Argument checks happen in the wrapped object.
        return ((IAdmBusinessUnitQueries)this.NonPipelinedObject).GetBusinessUnitMembers(businessUnitPathArg);
    }

    public object FindBusinessUnitMembers(string businessUnitPathArg)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(businessUnitPathArg, "businessUnitPathArg");
        // The bound unit is converted to pipelined form before searching.
        var businessUnit =
            AdsiHelper.GetPipelined<IAdmBusinessUnit>(AdmBusinessUnitQueriesHelper.GetBusinessUnit(this, businessUnitPathArg), true);
        return businessUnit.FindMembers();
    }
}
