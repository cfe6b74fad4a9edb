using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// The third version of the approval request interface (its action to approve is declared by IAdmApprovalRequest4).
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmApprovalRequest3 : IAdmApprovalRequest2
    {
        void PingIAdmApprovalRequest3();
    }
}
