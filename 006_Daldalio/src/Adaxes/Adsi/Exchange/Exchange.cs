/*
 * Defines Exchange recipient kinds, Exchange Online replication status, and recipient-info fetch
 * options whose FastResult and ThrowException bits combine, for example to 3.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
	internal enum ExchangeRecipientType
	{
		None,
		MailGroup,
		UnifiedGroup,
		MailUser,
		MailContact,
		UserMailbox,
		SharedMailbox,
		RoomMailbox,
		EquipmentMailbox,
		LinkedMailbox,
		LinkedMailboxMasterAccount,
		PublicFolderMailbox,
		SystemMailbox
	}

	internal enum ExchangeOnlineRecipientSyncStatus
	{
		NotReplicated,
		WaitingForReplication,
		Replicated
	}

	[System.Flags]
	internal enum GetExchangeRecipientInfoOptions
	{
		None = 0,
		FastResult = 1,
		ThrowException = 2
	}
}
