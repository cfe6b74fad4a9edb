/*
 * Read-write switches for which object kinds a members picker searches, plus an LDAP filter string
 * and its enable flag, on a dual COM interface that IAdmWebUIMembersFilterSettings2 extends with
 * mailbox flags.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Filter for which object kinds may be picked as members, including mailbox subtypes.
    /// </summary>
    [ComVisible(true)]
    [Guid("EA1DC639-9608-512A-BAA0-648290086E2F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMembersFilterSettings
    {
        bool SelectionFilterEnabled { get; set; }

        bool UsersSearchEnabled { get; set; }

        bool DisabledUsersSearchEnabled { get; set; }

        bool EnabledUsersSearchEnabled { get; set; }

        bool GroupsSearchEnabled { get; set; }

        bool ContactsSearchEnabled { get; set; }

        bool ComputersSearchEnabled { get; set; }

        bool LdapFilterEnabled { get; set; }

        /// <summary>
        /// No format or null rule is declared for this string.
        /// </summary>
        string LdapFilter { get; set; }
    }
}
