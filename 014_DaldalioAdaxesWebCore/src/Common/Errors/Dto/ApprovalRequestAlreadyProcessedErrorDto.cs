/*
 * Error body that adds the approval request's processing status to the standard message and code.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;

namespace Daldalio.Adaxes.Web.Core.Common.Errors.Dto
{
    public class ApprovalRequestAlreadyProcessedErrorDto : ErrorDto
    {
        public ApprovalRequestProcessStatusDto Status { get; set; }
    }
}
