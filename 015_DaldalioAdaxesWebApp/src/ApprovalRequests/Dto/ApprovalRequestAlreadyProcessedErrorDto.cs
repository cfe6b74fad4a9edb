/*
 * Error payload for an already processed approval request, which adds its status.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors.Dto;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Dto;

public class ApprovalRequestAlreadyProcessedErrorDto : ErrorDto
{
    public ApprovalRequestProcessStatusDto Status { get; set; }
}
