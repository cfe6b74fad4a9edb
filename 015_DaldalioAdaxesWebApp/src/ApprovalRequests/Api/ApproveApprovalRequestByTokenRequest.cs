using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.App.Resources;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api
{
    /// <summary>
    /// Represents a request to approve an approval request by token.
    /// </summary>
    public class ApproveApprovalRequestByTokenRequest : IRequest
    {
        #region Properties
        /// <summary>
        /// Gets or sets the approval request token.
        /// </summary>
        [Required]
        public string Token { get; set; }


        /// <summary>
        /// Gets or sets the approval reason.
        /// </summary>
        public string? Reason { get; set; }
        #endregion //Properties
    }
}
