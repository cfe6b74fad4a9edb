/*
 * Adds a GetApprovalRequest overload that also takes an array of object-reference property names.
 */
namespace Daldalio.Adaxes.ApprovalRequests
{
    public interface IApprovalRequestOps3 : IApprovalRequestOps2
    {
        ApprovalRequestInfo GetApprovalRequest(
            string      requestToken,
            string[]    objectRefProperties
        );

        void    PingIWebUIApprovalRequestOps3();
    }
}
