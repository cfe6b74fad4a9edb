/*
 * Notification kinds for approval settings, with explicit values 0 to 4, Submitted through Failed.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests
{
	public enum ApprovalSettingsNotificationType // ADM_APPROVALSETTINGSNTFTYPE_ENUM
	{
		Submitted = 0,
		Approved = 1,
		Denied = 2,
		Canceled = 3,
		Failed = 4
	}
}
