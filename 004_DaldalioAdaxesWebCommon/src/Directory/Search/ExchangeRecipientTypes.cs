/*
 * Bit flags for Exchange recipient kinds; each member is a distinct power of two, so kinds combine
 * with bitwise OR.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
    /// <summary>
    /// Flags affects formatting: UserMailbox | RoomMailbox is 0x9 and prints as "UserMailbox,
    /// RoomMailbox" rather than "9".
    /// </summary>
    [Flags]
    public enum ExchangeRecipientTypes
    {
        UserMailbox = 0x1,
        SharedMailbox = 0x2,
        LinkedMailbox = 0x4,
        RoomMailbox = 0x8,
        EquipmentMailbox = 0x10,
        MailEnabledGroups = 0x20,
        MailEnabledUsers = 0x40,
        MailEnabledContacts = 0x80,
        MailEnabledUserOrContact = 0x100
    }
}
