using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Adds the object types the operation to approve modifies.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmApprovalRequest2 : IAdmApprovalRequest
    {
        void PingIAdmApprovalRequest2();

        /// <summary>
        /// Names of the object types the operation to approve modifies.
        /// </summary>
        string[] TypeNamesOfOperationToApprove { get; set; }

        /// <summary>
        /// Sends the approvers of the request a notification about it.
        /// </summary>
        void NotifyApprovers();
    }
}
