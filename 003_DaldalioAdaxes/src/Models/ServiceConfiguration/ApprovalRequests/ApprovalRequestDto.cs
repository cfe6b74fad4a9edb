/*
 * Carries an approval request as a directory object, adding its state, initiator, creation and
 * processing details, and the operation awaiting approval.
 */
using System;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Models.OperationExecution;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests
{
    public class ApprovalRequestDto : DirectoryObjectDto
    {
        public string DisplayNameXml { get; set; }
        public ApprovalRequestState State { get; set; }
        public Guid InitiatorId { get; set; }
        public DateTime DateCreated { get; set; }
        public OperationDisplayDataDto Operation { get; set; }
        /// <summary>
        /// Within this group only OperationReason is marked nullable, yet the reference-typed
        /// properties here are not initialised and stay null until assigned.
        /// </summary>
        public OperationReasonDto? OperationReason { get; set; }
        public string[] OperationTypes { get; set; }

        /// <summary>
        /// Object type name (e.g. 'User')
        /// </summary>
        public string? TargetObjectType { get; set; }

        /// <summary>
        /// Date request has been processed
        /// </summary>
        public DateTime? DateProcessed { get; set; }

        /// <summary>
        /// Request processor ID
        /// </summary>
        public Guid? ProcessedById { get; set; }

        /// <summary>
        /// Request rejection reason text
        /// </summary>
        public string? Reason { get; set; }

        /// <summary>
        /// Sample: ad
        /// exch
        /// exchOnline
        /// </summary>
        public DirectoryType OperationDirectoryType { get; set; }

        /// <summary>
        /// Both constructors pass the same object class name and type code to the base, so every
        /// instance is typed as an approval request; this one supplies no guid or dn.
        /// </summary>
        public ApprovalRequestDto()
            : base("adm-ApprovalRequest", DirectoryObjectTypeCode.ApprovalRequest)
        { }

        public ApprovalRequestDto(Guid guid, string dn)
            : base(guid, dn, "adm-ApprovalRequest", DirectoryObjectTypeCode.ApprovalRequest)
        {
        }
    }
}
