/*
 * Request for adding one directory object to a group; both keys are marked required, and it
 * resolves to an OperationResult.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Group.Api;

public class AddGroupMemberRequest : IRequest<OperationResult>
{
	[Required]
	public DirectoryObjectKey Group { get; set; }

	[Required]
	public DirectoryObjectKey NewMember { get; set; }
}
