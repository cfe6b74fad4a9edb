/*
 * Extends the automatic replies settings with three calendar flags, so callers holding this
 * interface reach all seven flags on one object.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    [ComVisible(true)]
    [Guid("0D0BCC68-EE82-59FF-9245-8315A04BB5D9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeAutomaticRepliesSettings2 : IAdmWebUIExchangeAutomaticRepliesSettings
    {
        bool BlockCalendarEnabled { get; set; }

        bool AutoDeclineNewInvitationsEnabled { get; set; }

        bool DeclineAllMeetingsEnabled { get; set; }
    }
}
