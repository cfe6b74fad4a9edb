/*
 * A sign-in condition, inheriting ConditionType and Id, that pairs an ADM_ISOPERATOR_ENUM operator
 * with a reference to one user object.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions
{
    [ComVisible(true)]
    [Guid("C87A300D-A06A-5D04-B818-8546C7E2AC1C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInIsUserCondition : IAdmWebUISignInCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }

        IAdmObjectReference User { get; set; }
    }
}
