/*
 * Deletes an auth session by its route Id; its handler returns no value.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;

public class AuthSessionDeleteRequest : IRequest
{
    [Required]
    [FromRoute]
    public string Id { get; set; }
}
