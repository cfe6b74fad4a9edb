using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using ApprovalState = Daldalio.Adaxes.Interop.Adsi.ApprovalRequests.ADM_APPROVALSTATE_ENUM;

namespace Daldalio.Adaxes.ApprovalRequests
{
    /// <summary>
    /// Represents info about an approval request.
    /// </summary>
    [Serializable]
    public class ApprovalRequestInfo
    {
        /// <summary>
        /// Read-only snapshot; every field is set once, by the internal constructor.
        /// </summary>
        private Guid id;

        private AdmObjectReference requestor;

        private DateTime creationDateUtc;

        private ADM_APPROVALSTATE_ENUM approvalState;

        private AdmObjectReference targetObject;

        private AdmObjectReference processedBy;

        private string processingReason;

        /// <summary>
        /// Null while the request is still pending, together with processedBy.
        /// </summary>
        private DateTime? processingDateUtc;

        internal ApprovalRequestInfo(
            Guid id,
            AdmObjectReference requestor,
            DateTime creationDateUtc,
            ADM_APPROVALSTATE_ENUM approvalState,
            AdmObjectReference targetObject,
            AdmObjectReference processedBy,
            string processingReason,
            DateTime? processingDateUtc)
        {
            this.id = id;
            this.requestor = requestor;
            this.processedBy = processedBy;
            this.approvalState = approvalState;
            this.creationDateUtc = creationDateUtc;
            this.targetObject = targetObject;
            this.processingReason = processingReason;
            this.processingDateUtc = processingDateUtc;
        }

        /// <summary>
        /// Gets an id of the approval request that uniquely identifies it within the service configuration.
        /// </summary>
        public Guid Id => id;

        /// <summary>
        /// Gets the object reference of the user who requested the privileges.
        /// </summary>
        public IAdmObjectReference Requestor => requestor;

        /// <summary>
        /// Gets the time of the request creation.
        /// </summary>
        public DateTime CreationDateUtc => creationDateUtc;

        /// <summary>
        /// Gets an approval state of the request.
        /// </summary>
        public ApprovalState ApprovalState => approvalState;

        /// <summary>
        /// Gets the object reference of the request target.
        /// </summary>
        public IAdmObjectReference TargetObject => targetObject;

        /// <summary>
        /// Gets an object reference of the user who has approved/denied the request.
        /// The property does not have a value while the request is in the pending state.
        /// </summary>
        public IAdmObjectReference ProcessedBy => processedBy;

        /// <summary>
        /// Gets a reason of the request approval/denial.
        /// </summary>
        public string ProcessingReason => processingReason;

        /// <summary>
        /// Gets a date and time of the request approval/denial.
        /// </summary>
        public DateTime? ProcessingDateUtc => processingDateUtc;
    }
}
