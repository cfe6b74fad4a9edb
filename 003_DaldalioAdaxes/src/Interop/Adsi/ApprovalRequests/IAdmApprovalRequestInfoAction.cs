using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Provides a read-only access to ApproversInfo property
    /// </summary>
    [ComVisible(true)]
    [Guid("4B3F6E91-9C43-4988-A879-9AB024BEC9AA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmApprovalRequestInfoAction: IAdmAction
    {
        /// <summary>
        /// Specifies who can approve and who can cancel approval requests
        /// </summary>
        IAdmRequestApproversInfo ApproversInfo { get; }
    }
}
