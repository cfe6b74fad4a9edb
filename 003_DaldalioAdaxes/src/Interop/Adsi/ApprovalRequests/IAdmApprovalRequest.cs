using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.ApprovalRequests
{
    /// <summary>
    /// Interface to support operations on a single approval request
    /// </summary>
    [ComVisible(true)]
    [Guid("A968D2C4-FFA9-41a0-BF08-3B5D5A489951")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmApprovalRequest : IAdmTop
    {
        /// <summary>
        /// The requestor of this approval request
        /// </summary>
        IAdmTop Requestor { get; set; }

        /// <summary>
        /// The approver of this approval request
        /// </summary>
        IAdmTop ProcessedBy { get; set; }

        /// <summary>
        ///The description of the operation being approved
        /// </summary>
        string DescriptionOfOperationToApprove { get; set; }

        /// <summary>
        /// The description of the operation being approved which is serialized to xml
        /// </summary>
        string DescriptionOfOperationToApproveXml { get; set; }

        /// <summary>
        /// The state of the approval request
        /// </summary>
        /// <see cref="IAdmApprovalRequest.ApprovalState" />
        ADM_APPROVALSTATE_ENUM ApprovalState { get; set; }

        /// <summary>
        /// The date when approval request object is created
        /// </summary>
        DateTime CreationDate { get; }

        /// <summary>
        /// The target object that is been acted upon the requestor of this approval request
        /// </summary>
        IAdmTop TargetObject { get; set; }

        /// <summary>
        /// The parent of the targetObject
        /// </summary>
        IAdmTop TargetObjectParent { get; set; }

        /// <summary>
        /// The reason why this request has been denied or canceled
        /// </summary>
        string DenialOrCancelingReason { get; }

        /// <summary>
        /// This method will be called by the approver to approve the request
        /// </summary>
        void Approve();
        /// <summary>
        /// This method will be called by the approver to deny the request
        /// </summary>
        void Deny([In] string reason);

        /// <summary>
        /// This method will be called by the requestor to cancel the request
        /// </summary>
        void Cancel([In] string reason);

        /// <summary>
        /// Returns the object that describes the list of approvers for this request
        /// </summary>
        /// <returns></returns>
        IAdmRequestApproversInfo GetApproversInfo();

        /// <summary>
        /// Sets the object that describes the list of approvers for this request.
        /// </summary>
        /// <param name="info"></param>
        void SetApproversInfo( IAdmRequestApproversInfo info );
    }
}
