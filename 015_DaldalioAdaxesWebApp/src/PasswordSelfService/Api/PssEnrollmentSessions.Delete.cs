/*
 * A MediatR request with no response, carrying a required Guid Id bound from the route.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using MediatR;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    public class DeletePssEnrollmentSessionRequest : IRequest
    {
        [Required]
        [FromRoute]
        public Guid Id { get; set; }
    }
}
