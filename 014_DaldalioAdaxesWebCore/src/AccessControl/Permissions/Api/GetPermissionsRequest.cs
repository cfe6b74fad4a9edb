/*
 * MediatR request whose required DirectoryObject key is bound from the query string; T is the
 * response type its handler returns.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Dto;
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Permissions.Api;

public class GetPermissionsRequest<T> : IRequest<T>
{
	[Required]
	[FromQuery]
	public DirectoryObjectKey DirectoryObject { get; set; }
}
