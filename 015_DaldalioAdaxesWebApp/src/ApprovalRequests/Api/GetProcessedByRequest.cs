/*
 * MediatR query that returns the directory objects that processed the approval requests matching
 * the given query parameters.
 */
using System.ComponentModel.DataAnnotations;

using MediatR;

using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.ApprovalRequests.Dto;

#nullable disable warnings

namespace Daldalio.Adaxes.Web.App.ApprovalRequests.Api;

public class GetProcessedByRequest : IRequest<DirectoryObjectDto[]>
{
	[Required]
	public ApprovalRequestQueryParamsDto Parameters { get; set; }
}
