/*
 * Request to renew the search session with the required id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MediatR;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Api.Sessions;

public class RenewSearchSessionRequest : IRequest
{
    [Required]
    public Guid Id { get; set; }
}
