/*
 * MediatR query that returns the approvers of approval request Id, with the chosen properties and
 * optionally their thumbnail photos.
 */
using System;
using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Web.App.ApprovalRequests.Dto;
using Daldalio.Adaxes.Web.Core.Directory;

#nullable disable warnings

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api;

public class GetApproversRequest : IRequest<ApprovalRequestApproversDto>
{
	/// <summary>
	/// Required never fails on a Guid, since a value type is never null, so a default Id still
	/// passes validation.
	/// </summary>
	[Required]
	public Guid Id { get; set; }
	public CommaSeparatedStringCollection Properties { get; set; }
	public bool ThumbnailPhoto { get; set; }
}
