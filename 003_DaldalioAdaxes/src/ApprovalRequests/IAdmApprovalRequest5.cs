/*
 * Hides the inherited OperationReason with new, giving it the OperationReasonInfo type instead.
 */
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;

namespace Daldalio.Adaxes.ApprovalRequests
{
    public interface IAdmApprovalRequest5 : IAdmApprovalRequest4
    {
        new Daldalio.Adaxes.Adsi.OperationReasonInfo OperationReason { get; }

    }
}
