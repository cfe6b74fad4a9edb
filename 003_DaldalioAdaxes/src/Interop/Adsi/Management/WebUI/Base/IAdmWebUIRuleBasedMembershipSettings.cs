/*
 * Two read-write flags for the rule-based membership part of a page, declared as a dual COM
 * interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    [ComVisible(true)]
    [Guid("9A9ACB0D-5831-5077-8A59-32DF6160DAB5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIRuleBasedMembershipSettings
    {
        bool IsDisplayUpdatedTime { get; set; }

        bool IsAllowTriggeringUpdateManually { get; set; }
    }
}
