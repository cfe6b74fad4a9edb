namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Lists the possible Exchange MMC property pages.
	/// </summary>
	public enum ExchangePropertyPage
	{
		/// <summary>
		/// None of the pages.
		/// </summary>
		None = -1,

		/// <summary>
		/// "General" Exchange property page.
		/// </summary>
		General = 0,

		/// <summary>
		/// "Exchange Delivery Management" Exchange property page.
		/// </summary>
		DeliveryManagement = 1,

		/// <summary>
		/// "Exchange MEssage Approval" Exchange property page.
		/// </summary>
		MessageApproval = 2,

		/// <summary>
		/// "Exchange Mail Box Usage" Exchange property page.
		/// </summary>
		MailboxUsage = 3,

		/// <summary>
		/// "Exchange Email Addresses" Exchange property page.
		/// </summary>
		EmailAddresses = 4,

		/// <summary>
		/// "Exchange Mail Flow Settings" Exchange property page.
		/// </summary>
		MailFlowSettings = 5,

		/// <summary>
		/// "Exchange Mailbox Features" Exchange property page.
		/// </summary>
		MailboxFeatures = 6,

		/// <summary>
		/// "Exchange Calendar Updates" Exchange property page.
		/// </summary>
		CalendarSettings = 7,

		/// <summary>
		/// "Exchange MailTip" Exchange property page.
		/// </summary>
		MailTip = 8,

		/// <summary>
		/// "Exchange Delegation" Exchange property page.
		/// </summary>
		Delegation = 9,

		/// <summary>
		/// "Exchange Automatic Replies" Exchange property page.
		/// </summary>
		AutomaticReplies = 10
	}
}
