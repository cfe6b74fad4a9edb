/*
 * Carries one approval request's current state, who processed it and the reason given, as values
 * fixed at construction.
 */
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public class ApprovalRequestStatus
    {
        private readonly ADM_APPROVALSTATE_ENUM approvalState;
        private readonly ConcreteDirectoryObjectReferenceDto processedBy;
        private readonly string processingReason;

        /// <summary>
        /// No argument is checked; ApprovalRequestOpsWrapper passes a null processedBy when the
        /// request has no processor, and the reason exactly as the service returned it.
        /// </summary>
        public ApprovalRequestStatus(
            ADM_APPROVALSTATE_ENUM approvalState, 
            ConcreteDirectoryObjectReferenceDto processedBy, 
            string processingReason
            )
        {
            this.approvalState = approvalState;
            this.processedBy = processedBy;
            this.processingReason = processingReason;
        }

        public ADM_APPROVALSTATE_ENUM ApprovalState
        {
            get
            {
                return this.approvalState;
            }
        }

        public ConcreteDirectoryObjectReferenceDto ProcessedBy
        {
            get
            {
                return this.processedBy;
            }
        }

        public string ProcessingReason
        {
            get
            {
                return this.processingReason;
            }
        }
    }

}
