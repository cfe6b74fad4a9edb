namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	/// <summary>
	/// The kind of an Exchange Online mailbox, as stamped into adm-O365ExchangeRecipientTypeDetails.
	/// The numbers are those of the msExchRecipientTypeDetails attribute for the same kinds; the
	/// stamped attribute is read as an int, so the enum keeps int as its underlying type.
	/// </summary>
	internal enum O365RecipientTypeDetails
	{
		UserMailbox = 0x1,
		SharedMailbox = 0x4,
		RoomMailbox = 0x10,
		EquipmentMailbox = 0x20
	}
}
