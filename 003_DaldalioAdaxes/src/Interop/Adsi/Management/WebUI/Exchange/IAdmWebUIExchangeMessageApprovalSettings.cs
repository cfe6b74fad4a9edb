/*
 * Four read-write flags for the moderation controls: the switch itself, the moderator list, the
 * exemption from approval, and notifications; the interface sets no dependency between them.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Options for the moderation and message approval controls.
    /// </summary>
    [ComVisible(true)]
    [Guid("697FA33F-F2B9-56DA-8670-322FBED1A548")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMessageApprovalSettings
    {
        bool ModerationSwitchEnabled { get; set; }

        bool ModeratorsEnabled { get; set; }

        bool DoNotRequireMsgApprovalEnabled { get; set; }

        bool NotificationsEnabled { get; set; }
    }
}
