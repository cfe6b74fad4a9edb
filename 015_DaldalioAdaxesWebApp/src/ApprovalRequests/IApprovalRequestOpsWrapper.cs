/*
 * Reads the status of an approval request identified by a token, and approves or denies it with a
 * reason.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public interface IApprovalRequestOpsWrapper
    {
        Task<ApprovalRequestStatus> GetApprovalRequestStatusAsync(string requestToken);

        Task<OperationResult> ApproveRequestAsync(string requestToken, string reason);

        Task<OperationResult> DenyRequestAsync(string requestToken, string reason);
    }
}
