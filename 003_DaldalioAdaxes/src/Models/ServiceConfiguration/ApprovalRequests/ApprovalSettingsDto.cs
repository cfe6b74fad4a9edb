using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests
{
	/// <summary>
	/// Global approval settings for Adaxes.
	/// </summary>
	public class ApprovalSettingsDto
	{
		/// <summary>
		/// Default UI font for notification messages. Customizable per message type.
		/// </summary>
		public ApprovalSettingsNotificationFontDto? EmailFont { get; set; }

		/// <summary>
		/// Retention settings.
		/// </summary>
		public ApprovalSettingsRetentionDto? Retention { get; set; }

		/// <summary>
		/// Notifications settings for Adaxes Workflow.
		/// </summary>
		public ApprovalSettingsNotificationDto[]? EmailNotifications { get; set; }
	}
}
