/*
 * Carries an answer to a security question within an auth session, plus an optional captcha
 * result; the session Id comes from the route and the JSON body from the request, and a MediatR
 * handler returns an AuthSessionResponse.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils.Json;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto;
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;

public class AuthSessionAnswerQuestionRequest : AuthSessionRequestBase<AuthSessionResponse>
{
    [FromBody]
    [Required]
    public AuthSessionAnswerQuestionRequestBody Body { get; set; }

    public class AuthSessionAnswerQuestionRequestBody
    {
        [Required]
        [JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string Answer { get; set; }
        /// <summary>
        /// Not marked Required, so a body without a captcha still passes validation.
        /// </summary>
        public CaptchaResultDto Captcha { get; set; }
    }
}
