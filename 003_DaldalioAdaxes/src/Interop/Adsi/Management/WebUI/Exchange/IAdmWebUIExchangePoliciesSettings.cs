/*
 * Declares five read-write flags, one per mailbox policy kind, on a dual COM interface; it holds
 * no other state and needs no order of calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Options for which mailbox policies the portal shows.
    /// </summary>
    [ComVisible(true)]
    [Guid("FE4301EC-5081-5455-8A19-8F4D0921760A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangePoliciesSettings
    {
        /// <summary>
        /// Member order fixes the slot order of the dual interface, so inserting or reordering
        /// these properties breaks COM clients built against the current layout.
        /// </summary>
        bool ManagedFolderPolicyEnabled { get; set; }

        bool SharingPolicyEnabled { get; set; }

        bool RoleAssignmentPolicyEnabled { get; set; }

        bool RetentionPolicyEnabled { get; set; }

        bool AddressBookPolicyEnabled { get; set; }
    }
}
