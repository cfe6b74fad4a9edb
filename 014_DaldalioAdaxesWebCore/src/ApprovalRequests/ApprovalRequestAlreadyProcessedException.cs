/*
 * An API error for an approval request that has already been processed, carrying the request's
 * processing status so the error sent to the client can report it along with the message and code.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Errors.Dto;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests;

public class ApprovalRequestAlreadyProcessedException : ApiBaseException
{
    public ApprovalRequestProcessStatusDto Status { get; }

    public ApprovalRequestAlreadyProcessedException(string message, ApprovalRequestProcessStatusDto status)
        : base(message)
    {
        this.Status = status;
    }

    protected override string Code => "alreadyProcessed";

    /// <summary>
    /// Returns the derived error DTO instead of the base one so that Status is serialized; ErrorDto
    /// lists this subtype in its JsonDerivedType attributes.
    /// </summary>
    public override ErrorDto ToDto()
    {
        return new ApprovalRequestAlreadyProcessedErrorDto()
        {
            Message = this.Message,
            Code = this.Code,
            Status = Status,
        };
    }
}
