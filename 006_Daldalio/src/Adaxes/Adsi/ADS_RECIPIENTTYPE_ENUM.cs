namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Recipient kinds as the msExchRecipientTypeDetails attribute holds them (a large integer),
	/// with Exchange's values.
	/// </summary>
	public enum ADS_RECIPIENTTYPE_ENUM : long
	{
		ADS_RECIPIENT_TYPE_REMOTE_USER_MAILBOX = 0x80000000L
	}
}
