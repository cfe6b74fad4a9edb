/*
 * Defines Exchange Online recipient state, from none to mailbox-enabled or not ready, and mailbox
 * type details numbered from one.
 */
using Daldalio.Adaxes.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	internal enum ExchangeOnlineRecipientType
	{
		None, MailEnabled, MailboxEnabled, MailboxNotReady
	}

	internal enum ExchangeOnlineRecipientTypeDetails
	{
		UserMailbox = 1,
		SharedMailbox = 2,
		RoomMailbox = 3,
		EquipmentMailbox = 4
	}
}
