using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Approval Request Action on Directory
    /// </summary>
    [ComVisible(true)]
    [Guid("EA8A2759-8C5D-468A-9A20-76E8271876B0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRequestApprovalAction2 : IAdmRequestApprovalAction
    {
        /// <summary>
        /// Approval command id
        /// </summary>
        byte[] ApprovalCommandID { get; set; }

    }

}
