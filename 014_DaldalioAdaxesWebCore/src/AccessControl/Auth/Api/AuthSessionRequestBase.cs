/*
 * Gives every session request a required route Id and makes it a MediatR request typed by its
 * response.
 */
using System.ComponentModel.DataAnnotations;
using MediatR;
using Microsoft.AspNetCore.Mvc;
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;

public abstract class AuthSessionRequestBase<TResponse> : IRequest<TResponse>
{
    [Required]
    [FromRoute]
    public string Id { get; set; }
}
