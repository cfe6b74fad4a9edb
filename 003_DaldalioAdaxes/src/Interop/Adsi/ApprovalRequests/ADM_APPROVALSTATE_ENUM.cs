using System.Runtime.InteropServices;
namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// The state of the approval request
    /// </summary>
    /// <see cref="IAdmApprovalRequest.ApprovalState" />
    [ComVisible(true)]
    // ReSharper disable once InconsistentNaming
    public enum ADM_APPROVALSTATE_ENUM : int
    {
        /// <summary>
        /// The approval is pending.
        /// </summary>
        ADM_APPROVALSTATE_PENDING = 0,
        /// <summary>
        /// The approval is approved
        /// </summary>
        ADM_APPROVALSTATE_APPROVED = 1,
        /// <summary>
        /// The approval is denied.
        /// </summary>
        ADM_APPROVALSTATE_DENIED = 2,
        /// <summary>
        /// The approval is canceled.
        /// </summary>
        ADM_APPROVALSTATE_CANCELED = 3
    };
}
