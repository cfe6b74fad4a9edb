/*
 * Adds lookup of a request by token and overloads of approve and deny that also take a reason
 * string; the token-only versions stay inherited.
 */
namespace Daldalio.Adaxes.ApprovalRequests
{
    public interface IApprovalRequestOps2 : IApprovalRequestOps
    {
        ApprovalRequestInfo GetApprovalRequest(
            string      requestToken
        );

        void    ApproveRequest(
            string      requestToken,
            string      reason
        );

        void    DenyRequest(
            string      requestToken,
            string      reason
        );

        void    PingIWebUIApprovalRequestOps2();
    }
}
