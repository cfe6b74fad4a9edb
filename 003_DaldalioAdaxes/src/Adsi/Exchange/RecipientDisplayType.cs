/*
 * Holds Exchange recipient display types as uint constants, and in a second class remote recipient
 * types as long bit values. Values 0 to 18 are plain codes; larger ones add high bits on top of a
 * low part, which is why uint is used: everything from 2147483648 up does not fit in int.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    //http://msdn2.microsoft.com/en-us/library/ms674019.aspx
    //http://msdn.microsoft.com/en-us/library/ms675100(EXCHG.80).aspx

    internal static class RecipientDisplayType
    {
        public const uint MailboxUser                       = 0;
        public const uint DistributionGroup                 = 1;
        public const uint PublicFolder                      = 2;
        public const uint DynamicDistributionGroup          = 3;
        public const uint Organization                      = 4;
        public const uint PrivateDistributionList           = 5;
        public const uint RemoteMailUser                    = 6;
        public const uint ConferenceRoomMailbox             = 7;
        public const uint EquipmentMailbox                  = 8;
        public const uint ArbitrationMailbox                = 10;
        public const uint MailboxPlan                       = 11;
        public const uint LinkedUser                        = 12;
        public const uint RoomList                          = 15;
        public const uint TeamMailboxUser                   = 16;
        public const uint GroupMailboxUser                  = 17;
        public const uint SchedulingMailbox                 = 18;

        /// <summary>
        /// 1073741824 is 0x40000000, bit 30 alone; each ACLable value adds a base code, e.g.
        /// ACLableRemoteMailUser 1073741830 = 0x40000000 + 6 (RemoteMailUser) and
        /// ACLableTeamMailboxUser 1073741840 = 0x40000000 + 16 (TeamMailboxUser).
        /// </summary>
        public const uint ACLableMailboxUser                = 1073741824;
        public const uint ACLableRemoteMailUser             = 1073741830;
        public const uint SecurityDistributionGroup         = 1073741833;
        public const uint ACLableTeamMailboxUser            = 1073741840;

        /// <summary>
        /// Every Synced value has bit 31 (0x80000000) set, so casting one to int gives a negative
        /// number; e.g. SyncedPublicFolder 2147484166 is 0x80000206.
        /// </summary>
        public const uint SyncedMailboxUser                 = 2147483654;
        public const uint SyncedUDGasUDG                    = 2147483905;
        public const uint SyncedUDGasContact                = 2147483910;
        public const uint SyncedPublicFolder                = 2147484166;
        public const uint SyncedDynamicDistributionGroup    = 2147484422;
        public const uint SyncedRemoteMailUser              = 2147485190;
        public const uint SyncedConferenceRoomMailbox       = 2147485446;
        public const uint SyncedEquipmentMailbox            = 2147485702;
        public const uint SyncedUSGasUDG                    = 2147485953;
        public const uint SyncedUSGasContact                = 2147485958;
        public const uint SyncedTeamMailboxUser             = 2147487750;

        /// <summary>
        /// Each ACLableSynced value is its Synced counterpart with bit 30 also set:
        /// SyncedMailboxUser 0x80000006 | 0x40000000 = 0xC0000006 = 3221225478; the remote mail
        /// user, USG-as-contact and team mailbox pairs follow the same rule.
        /// </summary>
        public const uint ACLableSyncedMailboxUser          = 3221225478;
        public const uint ACLableSyncedRemoteMailUser       = 3221227014;
        public const uint ACLableSyncedUSGasContact         = 3221227782;
        public const uint SyncedUSGasUSG                    = 3221227785;
        public const uint ACLableSyncedTeamMailboxUser      = 3221229574;
    }

    //http://msdn2.microsoft.com/en-us/library/ms672411.aspx
    internal static class RemoteRecipientType
    {
        /// <summary>
        /// Single bits that can be combined, except SharedMailbox.
        /// </summary>
        public const long   ProvisionMailbox        = 1;
        public const long   ProvisionArchive        = 2;
        public const long   Migrated                = 4;
        public const long   DeprovisionMailbox      = 8;
        public const long   DeprovisionArchive      = 16;
        public const long   RoomMailbox             = 32;
        public const long   EquipmentMailbox        = 64;
        /// <summary>
        /// 96 is 32 | 64, both the RoomMailbox and EquipmentMailbox bits, so (value &amp;
        /// SharedMailbox) != 0 is also true for rooms and equipment; testing for shared needs
        /// (value &amp; SharedMailbox) == SharedMailbox.
        /// </summary>
        public const long   SharedMailbox           = 96;
        public const long   TeamMailbox             = 128;
    }
}
