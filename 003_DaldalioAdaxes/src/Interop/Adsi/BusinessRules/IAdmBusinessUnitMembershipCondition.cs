/*
 * A business rule condition, exposed as a dual COM interface, that pairs an is/isn't operator with
 * a business unit.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.BusinessUnits;

namespace Daldalio.Adaxes.Interop.Adsi.BusinessRules
{
    [CLSCompliant(false)]
    [ComVisible(true)]
    [Guid("2E39B2D6-35E4-43A0-AB44-F2064D769135")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmBusinessUnitMembershipCondition : IAdmCondition
    {
        /// <summary>
        /// «Is/isn't» operator
        /// </summary>
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }

        /// <summary>
        /// This is the unit that IsOperator is applied to.
        /// </summary>
        IAdmBusinessUnit BusinessUnit { get; set; }
    }
}
