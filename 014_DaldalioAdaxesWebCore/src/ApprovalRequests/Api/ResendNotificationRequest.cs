using System;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api
{
    /// <summary>
    /// MediatR request with no response value, carrying the approval request Id.
    /// </summary>
    public class ResendNotificationRequest : MediatR.IRequest
    {
        [Required]
        public Guid Id { get; set; }
    }
}
