/*
 * Asks MediatR to delete an edit session. The required session Id comes from the route, and no
 * value is returned.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.Core.Directory.EditValues.Api;

public class DeleteEditDirectoryValuesSessionRequest : IRequest
{
	[FromRoute]
	[Required]
	public string Id { get; set; }
}
