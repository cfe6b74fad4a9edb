/*
 * Holds the options of a mailbox move as five settings, each paired with a Hidden flag of matching
 * name, read and written as plain COM properties.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    [ComVisible(true)]
    [Guid("106170FC-2163-5EA9-8CA9-5F8781E96613")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMoveExchangeMailboxSettings
    {
        ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM MoveMailboxMode { get; set; }

        bool MoveMailboxModeHidden { get; set; }

        /// <summary>
        /// The target databases are given as string ids here, not as object references.
        /// </summary>
        string TargetMailboxDBId { get; set; }

        bool TargetMailboxDBHidden { get; set; }

        string TargetArchiveDBId { get; set; }

        bool TargetArchiveDBHidden { get; set; }

        /// <summary>
        /// BadItemLimit and LargeItemLimit are plain int, and nothing in the interface rules out
        /// zero or negative values.
        /// </summary>
        int BadItemLimit { get; set; }

        bool BadItemLimitHidden { get; set; }

        int LargeItemLimit { get; set; }

        bool LargeItemLimitHidden { get; set; }
    }
}
