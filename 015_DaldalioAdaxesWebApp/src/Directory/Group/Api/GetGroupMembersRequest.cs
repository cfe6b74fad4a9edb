/*
 * MediatR query for a group's members that yields DirectoryObjectDto items. Only Group is marked
 * required; the flags, the comma-separated property list and SizeLimit keep their defaults when
 * omitted.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.App.Directory.Group.Api;

public class GetGroupMembersRequest : IRequest<DirectoryObjectDto[]>
{
	[Required]
	public DirectoryObjectKey Group { get; set; }

	public bool IncludeIndirect { get; set; }

	public CommaSeparatedStringCollection Properties { get; set; }

	public bool ThumbnailPhoto { get; set; }

	public int SizeLimit { get; set; }
}
