using System;
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api
{
    /// <summary>
    /// MediatR request to apply one property modification to the approval request identified by Id,
    /// returning the resulting ApprovalRequestDto.
    /// </summary>
    public class ModifyApprovalRequestActionRequest : MediatR.IRequest<ApprovalRequestDto>
    {
        [Required]
        public Guid Id { get; set; }

        [Required]
        public OperationItemDataDto PropertyModification { get; set; }
    }
}
