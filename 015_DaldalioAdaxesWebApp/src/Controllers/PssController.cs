/*
 * Handles the signed-in user's own password self-service enrollment under api/my/pss, and each
 * action passes straight through to MediatR. Enrollment sessions are created, renewed and deleted
 * by GUID id. Verification codes can be format-checked, sent and verified, and an
 * authenticator-app activation code can be pre-checked, before Enroll submits the enrollment.
 * Disenroll and the status query take no body and build their requests here.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Api;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using System;
using System.Threading.Tasks;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
	[Route("api/my/pss")]
	[ApiController]
	public class PssController : MediatorApiController
	{
		[HttpGet("status")]
		public Task<PssEnrollmentStatusDto> GetStatus()
		{
			return Mediator.Send(new GetEmptyRequest<PssEnrollmentStatusDto>());
		}

		[HttpPost("enrollmentSessions")]
		public Task<PssEnrollmentSessionDto> CreateEnrollmentSession(CreatePssEnrollmentSessionRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// Because of the guid route constraint, a non-GUID id does not match this route and never
		/// reaches the handler.
		/// </summary>
		[HttpPost("enrollmentSessions/{Id:guid}/renew")]
		public Task<DateTime> RenewEnrollmentSession(RenewPssEnrollmentSessionRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpDelete("enrollmentSessions/{Id:guid}")]
		public Task DeleteEnrollmentSession(DeletePssEnrollmentSessionRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("verificationCode/validateValue")]
		public Task<DirectoryValueFormatErrorDto> ValidateVerificationCodePropertyValue(
			ValidatePssVerificationCodePropertyValueRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("verificationCode/send")]
		public Task SendVerificationCode(SendPssVerificationCodeRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("verificationCode/verify")]
		public Task<bool> VerifyVerificationCode(VerifyPssVerificationCodeRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("authApp/preCheckActivationCode")]
		public Task<bool> PreCheckAuthAppActivationCode(PreCheckPssAuthAppActivationCodeRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("enroll")]
		public Task<OperationResult> Enroll(PssEnrollRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// Disenroll sends a fresh request with no client input, so nothing in the request body
		/// identifies the account.
		/// </summary>
		[HttpPost("disenroll")]
		public Task<OperationResult> Disenroll()
		{
			return Mediator.Send(new PssDisenrollRequest());
		}
	}
}
