using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto
{
    /// <summary>
    /// Represents an approval request.
    /// </summary>
    public class ApprovalRequestDto : DirectoryObjectDto
    {
        /// <summary>
        /// Gets or sets the target object name.
        /// </summary>
        public string DisplayNameXml { get; set; }

        /// <summary>
        /// Gets or sets the approval request state code.
        /// </summary>
        public ApprovalRequestState State { get; set; }

        /// <summary>
        /// Gets or sets the initiator id.
        /// </summary>
        public Guid InitiatorId { get; set; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the operation display data.
        /// </summary>
        public OperationDisplayDataDto? Operation { get; set; }

        /// <summary>
        /// Gets or sets the operation type.
        /// </summary>
        public string[] OperationTypes { get; set; }

        /// <summary>
        /// Gets or sets the target object type.
        /// </summary>
        public string? TargetObjectType { get; set; }

        /// <summary>
        /// Gets the date processed.
        /// </summary>
        public DateTime? DateProcessed { get; set; }

        /// <summary>
        /// Gets the id of the object that processed the request.
        /// </summary>
        public Guid? ProcessedById { get; set; }

        /// <summary>
        /// Gets the reason.
        /// </summary>
        public string? Reason { get; set; }

        /// <summary>
        /// Gets the operation directory type.
        /// </summary>
        public DirectoryType OperationDirectoryType { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="ApprovalRequestDto"/> class.
        /// </summary>
        public ApprovalRequestDto(Guid guid, string dn)
            : base(guid, dn, "adm-ApprovalRequest", DirectoryObjectTypeCode.ApprovalRequest)
        {
        }
    }
}
