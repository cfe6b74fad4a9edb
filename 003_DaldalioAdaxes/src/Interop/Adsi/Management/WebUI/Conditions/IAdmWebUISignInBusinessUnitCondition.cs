/*
 * A sign-in condition, inheriting ConditionType and Id, that pairs an ADM_ISOPERATOR_ENUM operator
 * with a reference to one business unit object.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions
{
    /// <summary>
    /// Web interface sign-in business unit condition.
    /// </summary>
    [ComVisible(true)]
    [Guid("54E9BEAB-EC5B-597C-91A4-CD07922E490F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInBusinessUnitCondition : IAdmWebUISignInCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }

        /// <summary>
        /// Held as an object reference, not a name string.
        /// </summary>
        IAdmObjectReference BusinessUnit { get; set; }
    }
}
