/*
 * A sign-in condition, inheriting ConditionType and Id, that pairs an ADM_ISOPERATOR_ENUM operator
 * with a container reference and a OneLevel flag.
 */
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions
{
    [ComVisible(true)]
    [Guid("B6BA048C-9F94-50C4-A7CA-8B39E44A3750")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInLocationCondition : IAdmWebUISignInCondition
    {
        ADM_ISOPERATOR_ENUM IsOperator { get; set; }

        IAdmObjectReference Container { get; set; }

        bool OneLevel { get; set; }
    }
}
