/*
 * MediatR request with no result that sends the notification for approval request Id again.
 */
using System;
using System.ComponentModel.DataAnnotations;

using MediatR;

#nullable disable warnings

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api;

public class ResendNotificationRequest : IRequest
{
	[Required]
	public Guid Id { get; set; }
}
