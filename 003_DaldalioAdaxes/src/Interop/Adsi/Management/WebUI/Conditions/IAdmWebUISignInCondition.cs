/*
 * Base of the sign-in conditions: a get-only type tag and id that the attribute, business unit,
 * group, user and location conditions all inherit.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions
{
    /// <summary>
    /// Web interface sign-in condition.
    /// </summary>
    [ComVisible(true)]
    [Guid("7663EBD0-2DF1-5AAE-A1E0-3FB23421651E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInCondition
    {
        ADM_WEBUI_CONDITIONTYPE_ENUM ConditionType { get; }

        string Id { get; }
    }
}
