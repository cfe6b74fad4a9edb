using System;
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Core.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api
{
    /// <summary>
    /// MediatR request that sets approvers for the approval request identified by Id and returns an
    /// OperationResult.
    /// </summary>
    public class SetApproversRequest : MediatR.IRequest<OperationResult>
    {
        [Required]
        public Guid Id { get; set; }

        [Required]
        public SetApprovalsParametersDto Parameters { get; set; }
    }
}
