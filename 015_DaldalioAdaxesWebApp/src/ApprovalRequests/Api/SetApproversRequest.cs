/*
 * MediatR request that sets the approvers of approval request Id from the given parameters and
 * returns the operation's result.
 */
using System;
using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Web.App.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

#nullable disable warnings

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api;

public class SetApproversRequest : IRequest<OperationResult>
{
	[Required]
	public Guid Id { get; set; }
	[Required]
	public SetApprovalsParametersDto Parameters { get; set; }
}
