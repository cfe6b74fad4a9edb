/*
 * Selects which approval requests a query returns; MyApprovals is 0, the default.
 */
namespace Daldalio.Adaxes.ApprovalRequests
{
    public enum ApprovalRequestQueryType
    {
        MyApprovals     = 0,
        MyRequests      = 1,
        AllRequests     = 2
    }
}
