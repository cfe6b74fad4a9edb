/*
 * Carries the verification code that activates an authenticator app within an auth session; the
 * code arrives in the request body, both body and code are marked required, and the request yields
 * an OperationResult.
 */
using System.ComponentModel.DataAnnotations;

using MediatR;

using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
    public class AuthSessionActivateAuthAppRequest : AuthSessionRequestBase<OperationResult>
    {
        [Required]
        [FromBody]
        public ActivateAuthApplicationRequestBody? Body { get; set; }

        public class ActivateAuthApplicationRequestBody
        {
            [Required]
            public string? VerificationCode { get; set; }
        }
    }
}
