using System;
using System.Runtime.InteropServices;
namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Interface to support operations on approvalRequest container
    /// </summary>
    [ComVisible(true)]
    [Guid("4D0A54F0-08BF-467c-BA04-9C14CD9DA596")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmApprovalRequestContainer : IAdmTop
    {
        /// <summary>
        /// The approvalRequests of this container
        /// </summary>
        object GetApprovalRequests([In] ADM_APPROVALSTATE_ENUM requestState);

        /// <summary>
        /// The approvalRequests of this container filtered by creation date
        /// </summary>
        object GetApprovalRequests2([In] ADM_APPROVALSTATE_ENUM requestStateArg, DateTime dateFromArg,
                                    DateTime dateToArg );

        /// <summary>
        /// The processed approvalRequests of this container
        /// </summary>
        object GetProcessedApprovalRequests([In] ADM_APPROVALSTATE_ENUM requestStateArg, DateTime dateFromArg,
                                            DateTime dateToArg );
    }
}
