/*
 * MediatR request with no result that approves the approval request Id, giving a reason.
 */
using System;

using MediatR;

#nullable disable warnings

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api;

public class ApproveApprovalRequestRequest : IRequest
{
	public Guid Id { get; set; }
	public string Reason { get; set; }
}
