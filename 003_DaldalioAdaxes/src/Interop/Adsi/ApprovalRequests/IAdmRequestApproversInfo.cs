using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Provides operations on a list of objects
    /// </summary>
    [ComVisible(true)]
    [Guid("F0D3188E-2638-4ec4-B0EE-21308D667007")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmRequestApproversInfo
    {
        /// <summary>
        /// Indicates whether the manager of the requestor object is an approver
        /// </summary>
        bool ManagerOfTrusteeIsApprover { get; set; }

        /// <summary>
        /// Gets an object that describes the list of approver groups. 
        /// </summary>
        IAdmApproverGroups ApproverGroups { get;}

        /// <summary>
        /// Gets an object that describes the list of approver objects
        /// </summary>
        IAdmApproverTrustees ApproverTrustees { get;}

        /// <summary>
        /// Indicates whether approval request or cancellation should be sent to someone.
        /// </summary>
        bool AnyApproverSpecified { get; }

        /// <summary>
        /// Adds the list of approvers and approver groups from another object of type IAdmRequestApproversInfo to this object. 
        /// </summary>
        /// <param name="approversInfoArg">Adds the approvers from approversInfoArg to this object</param>
        void AddApproversFrom( IAdmRequestApproversInfo approversInfoArg);

        /// <summary>
        /// Determines the resulting list of approvers
        /// </summary>
        /// <param name="requestorArg">The requestor whose manager is added to the approvers' list
        /// when ManagerOfTrusteeIsApprover is true</param>
        [Obsolete("The GetApproversOld() method is obsolete. Use IAdmRequestApproversInfo2::GetApproversEx() instead.", error: true)]
        IAdmApprovers GetApprovers(IAdmTop requestorArg);

        /// <summary>
        /// Removes approvers and approverGroups
        /// </summary>
        void Clear();

        /// <summary>
        /// True if approverArg is one of the approvers defined by this collection,
        /// and object is permitted to take approve or cancel actions.
        /// </summary>
        bool IsApprover(IAdmTop approverArg, IAdmTop requestorArg);
    }

}
