/*
 * Defines the request messages for password self-service reset sessions; each names, through
 * MediatR, the response type its handler returns. Most of them share a generic base that binds a
 * required session Id from the route, so the route segment picks the session and the type argument
 * fixes the result, such as a DateTime for renewal.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc;
using MediatR;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Operations;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    /// <summary>
    /// Starts a reset session for the named user. Username is required; Captcha and NoRegistration
    /// carry no validation attributes.
    /// </summary>
    public class PssResetSessionCreateRequest : IRequest<PssResetSessionResponseDto>
    {
        [Required]
        public string Username { get; set; }
        public CaptchaResultDto Captcha { get; set; }
        public bool NoRegistration { get; set; }
    }

    public class PssResetSessionRenewRequest : PssResetSessionRequestBase<DateTime>
    {
    }

    public class PssResetSessionDeleteRequest : IRequest
    {
        [Required]
        [FromRoute]
        public string Id { get; set; }
    }


    public class PssResetSessionGetCaptchaRequest : IRequest<byte[]>
    {
    }
    
    public class PssResetSessionGetPasswordRequirementsRequest 
        : PssResetSessionRequestBase<PasswordRequirementDto[]>
    {
    }

    public class PssResetSessionGeneratePasswordRequest : PssResetSessionRequestBase<string>
    {
    }

    public class PssResetSessionGetPasswordPolicyRequest : PssResetSessionRequestBase<string>
    {
    }

    public class PssResetSessionGetResetPasswordResultRequest 
        : PssResetSessionRequestBase<OperationResult>
    {
    }

    
    public class PssResetSessionGetUnlockAccountResultRequest 
        : PssResetSessionRequestBase<OperationResult>
    {
    }

    /// <summary>
    /// Subclasses add no members and differ only in T, which is the response type the mediator uses
    /// to resolve their handler.
    /// </summary>
    public abstract class PssResetSessionRequestBase<T> : IRequest<T>
    {
        [Required]
        [FromRoute]
        public string Id { get; set; }
    }
}
