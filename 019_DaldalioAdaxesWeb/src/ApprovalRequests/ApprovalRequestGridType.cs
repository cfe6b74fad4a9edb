/*
 * Distinguishes the two kinds of approval request grid: approvals and requests.
 */
namespace Daldalio.Adaxes.Web.ApprovalRequests
{
	public enum ApprovalRequestGridType
	{
		Approvals,
		Requests
	}
}
