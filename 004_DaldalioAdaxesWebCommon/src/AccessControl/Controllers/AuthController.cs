/*
 * Exposes the authentication HTTP API under api/auth, where each action hands its bound request to
 * MediatR through the inherited Mediator and returns the handler's result unchanged. Sign-in
 * actions issue an auth ticket from a session, Windows, prototype or temporary-ticket request.
 * Ticket actions fetch, renew or sign out a ticket, and the renew and sign-out actions require an
 * authorized caller. Session actions drive a multi-step flow keyed by an id in the route: create,
 * answer security questions, set or change a password, activate an authenticator app, delete, or
 * get a post-auth redirect.
 */
using System;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
	[Route("api/auth")]
	[ApiController]
	public class AuthController : MediatorApiController
	{
		/// <summary>
		/// The bare HttpPost maps to the controller route itself, so this session sign-in answers
		/// both POST api/auth and POST api/auth/authenticate/session.
		/// </summary>
		[HttpPost("authenticate/session")]
		[HttpPost]
		[SessionServiceUnavailableExceptionFilter]
		public Task<AuthTicketInfo> Authenticate(AuthTicketSessionSignInRequest request)
		{
			// Each sign-in overload rejects a null request before dispatch, while the ticket and
			// session actions below pass theirs to Mediator.Send as received.
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return Mediator.Send(request);
		}

		[HttpPost("authenticate/windows")]
		public async Task<ActionResult<AuthTicketInfo>> Authenticate(AuthTicketWindowsSignInRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			// The send is awaited inside the try so that a handler's UnauthorizedAccessException
			// is caught here. Returning the task directly would let it escape the catch.
			try
			{
				var result = await Mediator.Send(request);

				return result;
			}
			catch (UnauthorizedAccessException)
			{
				// Only Windows sign-in turns UnauthorizedAccessException into a 401 response. The
				// other actions let handler exceptions propagate.
				return Unauthorized();
			}
		}

		[HttpPost("authenticate/prototype")]
		public Task<AuthTicketInfo> Authenticate(AuthTicketPrototypeSignInRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return Mediator.Send(request);
		}

		[HttpPost("authenticate/tempTicket")]
		public Task<AuthTicketInfo> Authenticate(AuthTicketTempTicketRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return Mediator.Send(request);
		}
		
		/// <summary>
		/// GetTicket carries no Authorize attribute, unlike renewTicket and signOut, so it can be
		/// called without an authenticated principal.
		/// </summary>
		[HttpPost("getTicket")]
		public Task<AuthTicketInfo> GetTicket(AuthTicketGetRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("signOut")]
		[Authorize]
		public Task SignOut(AuthTicketSignOutRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// DELETE api/auth with ?token=... builds the same sign-out request as POST signOut, so
		/// both routes reach one handler.
		/// </summary>
		[HttpDelete]
		[Authorize]
		public Task SignOut([FromQuery] string token)
		{
			var request = new AuthTicketSignOutRequest { Token = token };

			return Mediator.Send(request);
		}

		[HttpPost("renewTicket")]
		[Authorize]
		public Task<AuthTicketInfo> Renew(AuthTicketRenewRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// PATCH api/auth with ?token=... is the query-string form of POST renewTicket and builds
		/// an equivalent renew request.
		/// </summary>
		[HttpPatch]
		[Authorize]
		public Task<AuthTicketInfo> Renew([FromQuery] string token)
		{
			var request = new AuthTicketRenewRequest { Token = token };

			return Mediator.Send(request);
		}

		/// <summary>
		/// Session creation and the session actions have no Authorize attribute. They run for
		/// callers that do not yet hold a ticket.
		/// </summary>
		[HttpPost("sessions")]
		public Task<AuthSessionResponse> AuthSessionCreate(CreateAuthSessionRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/answerSecurityQuestion")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<AuthSessionResponse> AuthSessionAnswerQuestion(AuthSessionAnswerQuestionRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/setPassword")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<AuthSessionResponse> AuthSessionSetPassword(AuthSessionSetPasswordRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/changePassword")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<OperationResult> AuthSessionChangePassword(AuthSessionChangePasswordRequest request)
		{
			return Mediator.Send(request);
		}
		
		[HttpGet("sessions/{id}/changePassword/result")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<OperationResult> AuthSessionGetChangePasswordResult(AuthSessionGetChangePasswordResultRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("sessions/{id}/changePassword/generate")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<string> AuthSessionGenerateNewPassword(AuthSessionGenerateNewPasswordRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpGet("sessions/{id}/changePassword/requirements")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<PasswordRequirementDto[]> AuthSessionGetNewPasswordRequirements(AuthSessionGetNewPasswordRequirementsRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// This overload shares its name with the requirements action above. It is told apart by
		/// parameter type and serves POST changePassword/spellOut.
		/// </summary>
		[HttpPost("sessions/{id}/changePassword/spellOut")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<PasswordSpellOutItemDto[]> AuthSessionGetNewPasswordRequirements(AuthSessionSpellOutNewPasswordRequest request)
		{
			return Mediator.Send(request);
		}
		
		/// <summary>
		/// FromQuery binds the whole request object from query-string values rather than from a
		/// body.
		/// </summary>
		[HttpGet("sessions/{id}/authApps/activateParams")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<AuthAppActivationParamsDto> AuthSessionGetAuthAppActivateParameters([FromQuery] AuthSessionGetActivateAuthAppParamsRequest request)
		{
			return Mediator.Send(request);
		}
		
		[HttpPost("sessions/{id}/authApps/verifyCode")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<bool> AuthSessioVerifyAuthAppCode(AuthSessionVerifyAuthAppActivationCodeRequest request)
		{
			return Mediator.Send(request);
		}
		
		[HttpPost("sessions/{id}/authApps/activate")]
		[SessionServiceUnavailableExceptionFilter]
		public Task<OperationResult> AuthSessionActivateAuthApp(AuthSessionActivateAuthAppRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpDelete("sessions/{id}")]
		public Task AuthSessionDelete(AuthSessionDeleteRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// Despite its name, this overload takes GetPostAuthRedirectRequest and serves POST
		/// sessions/postAuthRedirect.
		/// </summary>
		[HttpPost("sessions/postAuthRedirect")]
		public Task<AuthSessionResponse> AuthSessionActivateAuthApp(GetPostAuthRedirectRequest request)
		{
			return Mediator.Send(request);
		}
	}
}
