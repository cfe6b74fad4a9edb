/*
 * MediatR request that applies one property modification to an approval request's action and
 * returns the updated request.
 */
using System;
using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Models.DisplayData;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;

#nullable disable warnings

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api;

public class ModifyApprovalRequestActionRequest : IRequest<ApprovalRequestDto>
{
	[Required]
	public Guid Id { get; set; }
	/// <summary>
	/// Here Required rejects a null modification, unlike on the Guid Id.
	/// </summary>
	[Required]
	public OperationItemDataDto PropertyModification { get; set; }
}
