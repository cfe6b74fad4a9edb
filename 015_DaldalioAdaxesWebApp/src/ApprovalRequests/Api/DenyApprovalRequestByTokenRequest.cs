using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Web.App.Resources;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api
{
    /// <summary>
    /// Represents a request to deny an approval request by token.
    /// </summary>
    public class DenyApprovalRequestByTokenRequest : IRequest
    {
        #region Properties
        /// <summary>
        /// Gets or sets the approval request token.
        /// </summary>
        [Required]
        public string Token { get; set; }


        /// <summary>
        /// Gets or sets the approval denial reason.
        /// </summary>
        public string? Reason { get; set; }
        #endregion //Properties
    }
}
