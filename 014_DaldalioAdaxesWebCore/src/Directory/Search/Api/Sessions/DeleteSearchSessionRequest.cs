/*
 * Request to delete the search session with the required id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api.Sessions;

public class DeleteSearchSessionRequest : IRequest
{
    [Required]
    public Guid Id { get; set; }
}
