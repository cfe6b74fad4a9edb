/*
 * Base MediatR request for operations that return an OperationResult and may carry an operation
 * reason.
 */
using MediatR;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Common.Api
{
    public abstract class OperationRequest : IRequest<OperationResult>
    {
        public OperationReasonDto OperationReason { get; set; }
    }
}
