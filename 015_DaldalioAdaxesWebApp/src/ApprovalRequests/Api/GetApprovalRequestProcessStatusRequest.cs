using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.App.Resources;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api
{
    /// <summary>
    /// Represents a request to get the approval request status.
    /// </summary>
    public class GetApprovalRequestProcessStatusRequest : IRequest<ApprovalRequestProcessStatusDto>
    {
        #region Properties
        /// <summary>
        /// Gets or sets the approval request token.
        /// </summary>
        [Required]
        public string Token { get; set; }
        #endregion //Properties
    }
}
