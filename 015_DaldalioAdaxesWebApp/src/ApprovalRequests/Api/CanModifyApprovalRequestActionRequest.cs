/*
 * MediatR query that answers true or false: may the given property of the approval request's
 * action be modified, optionally under a mask?
 */
using System;
using System.ComponentModel.DataAnnotations;

using MediatR;

#nullable disable warnings

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api;

public class CanModifyApprovalRequestActionRequest : IRequest<bool>
{
	[Required]
	public Guid Id { get; set; }
	[Required]
	public string Property { get; set; }
	public int? Mask { get; set; }
}
