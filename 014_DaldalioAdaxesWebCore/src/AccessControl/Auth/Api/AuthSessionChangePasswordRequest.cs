/*
 * Carries a new password for an auth session, taken from the JSON body, with the session Id from
 * the route; its MediatR handler returns an OperationResult, and the password is read through
 * PossiblyEncryptedStringJsonConverter.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.OperationExecution;
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;

public class AuthSessionChangePasswordRequest : AuthSessionRequestBase<OperationResult>
{
    [FromBody]
    [Required]
    public AuthSessionChangePasswordRequestBody Body { get; set; }

    public class AuthSessionChangePasswordRequestBody
    {
        [Required]
        [JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string NewPassword { get; set; }
    }
}
