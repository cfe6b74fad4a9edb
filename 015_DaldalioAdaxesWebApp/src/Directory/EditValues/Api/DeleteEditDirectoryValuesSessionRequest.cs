/*
 * A MediatR request that returns no value, with the required session Id bound from the route.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;

namespace Daldalio.Adaxes.Web.App.Directory.EditValues.Api;

public class DeleteEditDirectoryValuesSessionRequest : IRequest
{
    [Required]
    [FromRoute]
    public string Id { get; set; }
}
