/*
 * MediatR query that returns the caller's approval requests, filtered by state and query type and
 * capped by a size limit.
 */
using System.Collections.Generic;

using MediatR;

using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests;

#nullable disable warnings

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api;

public class GetMyApprovalRequestsRequest : IRequest<IList<ApprovalRequestDto>>
{
	/// <summary>
	/// Both enums fall back to their zero value when the caller leaves them unset.
	/// </summary>
	public ApprovalRequestState State { get; set; }
	public ApprovalRequestQueryType RequestType { get; set; }
	public int SizeLimit { get; set; }
}
