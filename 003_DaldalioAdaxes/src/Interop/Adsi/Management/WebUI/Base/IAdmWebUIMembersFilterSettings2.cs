using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Filter for which object kinds may be picked as members, including mailbox subtypes.
    /// </summary>
    [ComVisible(true)]
    [Guid("6F8BC4EA-4463-56A2-9FF6-B348BD8A5A77")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMembersFilterSettings2 : IAdmWebUIMembersFilterSettings
    {
        bool MailboxesEnabled { get; set; }

        bool LinkedMailboxesEnabled { get; set; }

        bool RoomMailboxesEnabled { get; set; }

        bool EquipmentMailboxesEnabled { get; set; }
    }
}
