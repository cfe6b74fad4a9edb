using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Interface to support operations on a single approval request
    /// </summary>
    [ComVisible(true)]
    [Guid("F7AC7CE2-567E-4304-B715-331E1B55EB33")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmApprovalRequest4 : IAdmApprovalRequest3
    {
        /// <summary>
        /// The action that if approved will be performed
        /// </summary>
        IAdmAction ActionToApprove { get; set; }

        /// <summary>
        /// Reason for approving this request
        /// </summary>
        string ApprovingReason { get; }

        /// <summary>
        /// The date when this request was processed
        /// </summary>
        DateTime ProcessingDateUtc { get; }

        /// <summary>
        /// This method will be called by the approver to approve the request
        /// </summary>
        void ApproveEx(string reason);

        /// <summary>
        /// Placeholder member in the dual interface; keeping it in place preserves the vtable
        /// layout that COM clients compiled against this interface rely on.
        /// </summary>
        void PingIAdmApprovalRequest4();

    }
}
