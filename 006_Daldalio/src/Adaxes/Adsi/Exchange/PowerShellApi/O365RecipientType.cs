namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
	/// <summary>
	/// The kind of Exchange Online recipient an object is, as stamped into
	/// adm-O365ExchangeRecipientType. None is 0, so an unset value reads as None.
	/// </summary>
	internal enum O365RecipientType
	{
		None = 0,
		NotRecipient = 1,
		MailEnabled = 2,
		MailboxEnabled = 3,

		/// <summary>
		/// The user has a license that includes Exchange, but the mailbox is not found yet.
		/// </summary>
		MailboxNotReady = 4
	}
}
