/*
 * Defines recipient type values as 64-bit flags, each a distinct power of two from 1 up to 2^43,
 * and tests a value for the remote mailbox kinds.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	internal static class RecipientTypeDetails
	{
		public const long UserMailbox = 1L;
		public const long LinkedMailbox = 2L;
		public const long SharedMailbox = 4L;
		public const long LegacyMailbox = 8L;
		public const long RoomMailbox = 16L;
		public const long EquipmentMailbox = 32L;
		public const long MailContact = 64L;
		public const long MailUser = 128L;
		public const long MailUniversalDistributionGroup = 256L;
		public const long MailNonUniversalGroup = 512L;
		public const long MailUniversalSecurityGroup = 1024L;
		public const long DynamicDistributionGroup = 2048L;
		public const long PublicFolder = 4096L;
		public const long SystemAttendantMailbox = 8192L;
		public const long SystemMailbox = 16384L;
		public const long MailForestContact = 32768L;
		public const long User = 65536L;
		public const long Contact = 131072L;
		public const long UniversalDistributionGroup = 262144L;
		public const long UniversalSecurityGroup = 524288L;
		public const long NonUniversalGroup = 1048576L;
		public const long DisabledUser = 2097152L;
		public const long MicrosoftExchange = 4194304L;
		public const long ArbitrationMailbox = 8388608L;
		public const long MailboxPlan = 16777216L;
		public const long LinkedUser = 33554432L;
		/// <summary>
		/// Bits 2^26 and 2^27 have no constant here; RoomList jumps from LinkedUser at 2^25 to
		/// 2^28.
		/// </summary>
		public const long RoomList = 268435456L;
		public const long DiscoveryMailbox = 536870912L;
		public const long RoleGroup = 1073741824L;
		/// <summary>
		/// 2147483648 is 2^31, one past int.MaxValue, so this and all later constants fit only in a
		/// long.
		/// </summary>
		public const long RemoteUserMailbox = 2147483648L;
		public const long Computer = 4294967296L;
		public const long RemoteRoomMailbox = 8589934592L;
		public const long RemoteEquipmentMailbox = 17179869184L;
		public const long RemoteSharedMailbox = 34359738368L;
		public const long PublicFolderMailbox = 68719476736L;
		public const long TeamMailbox = 137438953472L;
		public const long RemoteTeamMailbox = 274877906944L;
		public const long MonitoringMailbox = 549755813888L;
		public const long GroupMailbox = 1099511627776L;
		public const long LinkedRoomMailbox = 2199023255552L;
		public const long AuditLogMailbox = 4398046511104L;
		public const long RemoteGroupMailbox = 8796093022208L;

		/// <summary>
		/// Compares by equality, not by testing bits. A combined value such as RemoteUserMailbox
		/// plus RemoteSharedMailbox (2147483648 + 34359738368) therefore returns false, and so do 0
		/// and every non-remote kind. Only these five constants return true.
		/// </summary>
		public static bool IsRemoteMailbox(long value)
		{
			if (value == RemoteUserMailbox
				|| value == RemoteTeamMailbox
				|| value == RemoteSharedMailbox
				|| value == RemoteRoomMailbox
				|| value == RemoteEquipmentMailbox)
			{
				return true;
			}

			return false;
		}

	}
}
