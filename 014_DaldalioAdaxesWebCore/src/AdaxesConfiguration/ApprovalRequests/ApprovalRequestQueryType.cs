/*
 * Three approval request query kinds with fixed integer values 0–2.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests
{
    public enum ApprovalRequestQueryType
    {
        MyApprovals = 0,
        MyRequests = 1,
        AllRequests = 2
    }
}
