/*
 * Drives the password-reset and account-unlock flow under api/pss/reset and, unlike the other
 * controllers here, carries no Authorize attribute. POST sessions starts a session, and every
 * other session route addresses it through the id segment. Those routes renew or delete the
 * session, verify an authenticator-app code, an SMS or email code or a security-question answer,
 * and then unlock the account or reset the password. Unlock and reset each have a separate GET for
 * their result, and further password routes generate a password, spell it out and report
 * requirements and policy. All methods forward to MediatR.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Api;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Route("api/pss/reset")]
	[ApiController]
	public class PssResetController : MediatorApiController
	{
		[HttpPost("sessions")]
		public Task<PssResetSessionResponseDto> CreateSession(PssResetSessionCreateRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// Unlike the GUID-constrained enrollment routes, the id segment here has no type
		/// constraint, so any string reaches the handler.
		/// </summary>
		[HttpPost("sessions/{id}/renew")]
		public Task<DateTime> RenewSession(PssResetSessionRenewRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpDelete("sessions/{id}")]
		public Task DeleteSession(PssResetSessionDeleteRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/authApp/verify")]
		public Task<PssResetSessionResponseDto> VerifyAuthAppCode(PssResetSessionVerifyAuthAppRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/verificationCode/verify")]
		public Task<PssResetSessionResponseDto> VerifyVerificationCode(PssResetSessionVerifySmsEmailCodeRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/verificationCode/send")]
		public Task<bool> SendVerificationCode(PssResetSessionSendSmsEmailCodeRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/questions/answer")]
		public Task<PssResetSessionResponseDto> VerifyAnswer(PssResetSessionVerifyAnswerRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/unlockAccount")]
		public Task<OperationResult> UnlockAccount(PssResetSessionUnlockAccountRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// Reads an unlock result by session id, separately from the UnlockAccount POST, which also
		/// returns an OperationResult.
		/// </summary>
		[HttpGet("sessions/{id}/unlockAccount/result")]
		public Task<OperationResult> GetUnlockAccountResult(PssResetSessionGetUnlockAccountResultRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/resetPassword/generate")]
		public Task<string> GeneratePassword(PssResetSessionGeneratePasswordRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/resetPassword/spellOut")]
		public Task<PasswordSpellOutItemDto[]> SpellOutPassword(PssResetSessionSpellOutPasswordRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpGet("sessions/{id}/resetPassword/requirements")]
		public Task<PasswordRequirementDto[]> GetPasswordRequirements(PssResetSessionGetPasswordRequirementsRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpGet("sessions/{id}/resetPassword/policy")]
		public Task<string> GetPasswordPolicy(PssResetSessionGetPasswordPolicyRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/resetPassword")]
		public Task<OperationResult> ResetPassword(PssResetSessionResetPasswordRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpGet("sessions/{id}/resetPassword/result")]
		public Task<OperationResult> GetResetPasswordResult(PssResetSessionGetResetPasswordResultRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// Shares the name ResetPassword with the method above but takes a different parameter
		/// type, so C# treats it as an overload, and its own route sets the client request key.
		/// </summary>
		[HttpPost("sessions/{id}/clientRequestKey")]
		public Task<PssResetSessionResponseDto> ResetPassword(PssResetSessionSetClientRequestKeyRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// Captcha sits outside sessions/{id}, so it is fetched without a session, and the nullable
		/// return type lets the handler return no image.
		/// </summary>
		[HttpGet("captcha")]
		public Task<byte[]?> GetCaptcha()
		{
			return Mediator.Send(new PssResetSessionGetCaptchaRequest());
		}
	}
}
