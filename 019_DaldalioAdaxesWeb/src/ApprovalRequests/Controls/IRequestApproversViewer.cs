namespace Daldalio.Adaxes.Web.ApprovalRequests.Controls {
	using System.Web.UI;

	using Daldalio.Adaxes.Web.Common.Controls;

	/// <summary>
	/// Displays the information about the approvers of an approval request.
	/// </summary>
	public interface IRequestApproversViewer : IWebControl
	{
		/// <summary>
		/// Gets or sets the GUID of the approval request.
		/// </summary>
		string ApprovalRequestId { get; set; }

		/// <summary>
		/// Gets or sets the text of the control.
		/// </summary>
		string Text { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether links that allow sending
		/// mails to all approvers and to all approvers who made a response should be displayed.
		/// </summary>
		bool ShowSendMailLinks { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether a link that allow
		/// informing all approvers by mail should be displayed.
		/// </summary>
		bool ShowSendNotificationLink { get; set; }
	}
}
