/*
 * Four read-write flags for the automatic replies controls, on a dual COM interface that
 * IAdmWebUIExchangeAutomaticRepliesSettings2 extends.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    [ComVisible(true)]
    [Guid("163DF2BD-2D60-5A64-A84C-CCB8351D4B58")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeAutomaticRepliesSettings
    {
        bool AutomaticRepliesSwitchEnabled { get; set; }

        bool TimePeriodEnabled { get; set; }

        bool InsideMyOrganizationEnabled { get; set; }

        bool OutsideMyOrganizationEnabled { get; set; }
    }
}
