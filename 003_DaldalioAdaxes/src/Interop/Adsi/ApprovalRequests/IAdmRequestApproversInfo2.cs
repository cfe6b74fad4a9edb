/*
 * Describes approvers by their relation to the requestor and to the target object, as a dual COM
 * interface. It adds a separate way to look up and check approvers that also takes the target into
 * account.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Describes who can approve and who can cancel approval requests
    /// </summary>
    [ComVisible(true)]
    [Guid("72B730C6-FF33-4553-B681-B5AB8217DC95")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRequestApproversInfo2
    {
        bool OwnerOfRequestorOUIsApprover { get; set; }

        bool ManagerOfTargetObjectIsApprover { get; set; }

        bool OwnerOfTargetObjectOUIsApprover { get; set; }

        IAdmApproverTrustees CachedManagersOfTargetObject { get; }

        IAdmApproverTrustees CachedOwnersOfTargetObjectOU { get; }

        /// <summary>
        /// This replaces IAdmRequestApproversInfo.GetApprovers, which is marked obsolete as a
        /// compile error. Unlike that method, it takes the target object as well as the requestor.
        /// </summary>
        IAdmApprovers GetApproversEx(IAdmTop requestorArg, IAdmTop targetObjectArg );

        bool IsApproverEx(IAdmTop approverArg, IAdmTop requestorArg, IAdmTop targetObjectArg );

        void CacheTargetObjectRelatedApprovers(IAdmTop targetObjectArg, IAdmAction actionToApproveArg );

        void PingIAdmRequestApproversInfo2();

    }
}
