namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Enumerates Exchange related tasks.
	/// </summary>
	public enum ExchangeTask
	{
		/// <summary>
		/// Create mailbox.
		/// </summary>
		CreateMailbox = 0,
		/// <summary>
		/// Delete mailbox.
		/// </summary>
		DeleteMailbox = 1,
		/// <summary>
		/// Mail-enable user.
		/// </summary>
		MailEnable = 2,
		/// <summary>
		/// Mail-enable group.
		/// </summary>
		GroupMailEnable = 3,
		/// <summary>
		/// Mail-disable.
		/// </summary>
		MailDisable = 4,
		/// <summary>
		/// Remove Exchange attributes.
		/// </summary>
		RemoveExchangeAttributes = 5,
		/// <summary>
		/// Move mailbox to another server.
		/// </summary>
		MoveMailbox = 6,
		/// <summary>
		/// Edit Exchange properties.
		/// </summary>
		EditExchangeProperties = 7
	}
}
