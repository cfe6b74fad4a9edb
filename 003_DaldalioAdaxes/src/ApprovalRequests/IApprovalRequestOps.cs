/*
 * Approves or denies an approval request identified only by a token string, without a reason.
 */
namespace Daldalio.Adaxes.ApprovalRequests
{
    public interface IApprovalRequestOps
    {
        void ApproveRequest(
            string      requestToken
        );

        void    DenyRequest(
            string      requestToken
        );

        void PingIWebUIApprovalRequestOps();
    }
}
