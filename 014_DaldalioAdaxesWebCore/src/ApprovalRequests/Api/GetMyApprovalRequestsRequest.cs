using System.Collections.Generic;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.ApprovalRequests;

namespace Daldalio.Adaxes.Web.Core.ApprovalRequests.Api
{
    /// <summary>
    /// MediatR request for the caller's approval requests, filtered by state and query type with a
    /// size limit, returning a list of ApprovalRequestDto.
    /// </summary>
    public class GetMyApprovalRequestsRequest : MediatR.IRequest<IList<ApprovalRequestDto>>
    {
        public ApprovalRequestState State { get; set; }

        public ApprovalRequestQueryType RequestType { get; set; }

        public int SizeLimit { get; set; }
    }
}
