/*
 * Approval request states with explicit values 0 to 3, starting with Pending.
 */
namespace Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests
{
	public enum ApprovalRequestState
	{
		Pending = 0,
		Approved = 1,
		Denied = 2,
		Cancelled = 3,
	}
}
