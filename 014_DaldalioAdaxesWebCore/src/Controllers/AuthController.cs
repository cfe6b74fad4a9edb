using System;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
    /// <summary>
    /// This controller includes methods for authenticating and signing-in Adaxes users.
    /// </summary>
    [Route("api/auth")]
    [ApiController]
    public class AuthController : MediatorApiController
    {
        /// <summary>
        /// Creates an Adaxes authentication session (ticket) for the specified client application.
        /// </summary>
        /// <param name="request">
        /// Details of the request including the application name, current user's username, and password.
        /// </param>
        /// <returns>
        /// The ticket data for the created session.
        /// </returns>
        /// <remarks>
        /// Sample request:
        ///
        ///     POST /auth/authenticate/session
        ///     Authorization: Basic
        ///     Content-Type: application/json
        ///
        ///     {
        ///        "app": "Adaxes.PowerShellClient",
        ///        "username": "username",
        ///        "password": "password"
        ///     }
        ///
        /// Sample response:
        ///
        ///     {
        ///        "ticket": "a09e725c-acc3-40a9-9f5c-13fff1e05d57",
        ///        "app": "Adaxes.PowerShellClient",
        ///        "mustChangePassword": false
        ///     }
        /// </remarks>
        [HttpPost("authenticate/session")]
        [HttpPost]
        [AuthSessionServiceUnavailableFilter]
        public Task<AuthTicketInfo> Authenticate(AuthTicketSessionSignInRequest request)
        {
            // A null body is rejected here, before the mediator runs, so its handler never sees a
            // missing request; the other session sign-in overloads below do the same, but the
            // ticket and session endpoints further down do not check.
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            // The filter on this action applies only to this route; the Windows and prototype
            // overloads have no such filter, so an unavailable session service surfaces
            // differently there.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Creates an Adaxes authentication session (ticket) for the current Windows user of the Adaxes Service.
        /// </summary>
        /// <param name="request">Details of the request.</param>
        /// <returns>Returns the ticket data for the created session.</returns>
        /// <response code="200">
        /// Sample response:
        ///
        ///     {
        ///        "ticket": "a09e725c-acc3-40a9-9f5c-13fff1e05d57",
        ///        "app": "Adaxes.PowerShellClient",
        ///        "allowedTo": ""
        ///     }
        /// </response>
        /// <response code="401">Unauthorized. The current Windows user is not recognized as an Adaxes user.</response>
        [HttpPost("authenticate/windows")]
        public async Task<ActionResult<AuthTicketInfo>> Authenticate(AuthTicketWindowsSignInRequest request)
        {
            // Null is rejected up front so the catch below only ever turns a handler refusal into
            // 401, never a binding failure.
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            // Only UnauthorizedAccessException becomes 401; every other exception from the handler
            // propagates unchanged to the pipeline.
            try
            {
                // Awaiting inside the try is required: returning the task without awaiting would
                // let the exception escape the catch.
                var ticketInfo = await Mediator.Send(request);
                // Implicit conversion from AuthTicketInfo to ActionResult wraps the ticket as a
                // 200 response body.
                return ticketInfo;
            }
            catch (UnauthorizedAccessException)
            {
                // An empty 401 with no body; the caller learns only that the Windows identity was
                // refused.
                return new UnauthorizedResult();
            }
        }

        /// <summary>
        /// Creates a session for the Prototype user.
        /// </summary>
        /// <param name="request">Details of the request including the user name.</param>
        /// <returns>Returns the ticket data for the created session.</returns>
        /// <response code="200">
        /// Sample response:
        ///
        ///     {
        ///        "ticket": "a09e725c-acc3-40a9-9f5c-13fff1e05d57",
        ///        "app": "Adaxes.PowerShellClient",
        ///        "allowedTo": ""
        ///     }
        /// </response>
        [HttpPost("authenticate/prototype")]
        public Task<AuthTicketInfo> Authenticate(AuthTicketPrototypeSignInRequest request)
        {
            // Same up-front null check as the other sign-in overloads, so the handler can assume a
            // request object.
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            // No catch here, unlike the Windows overload: any refusal from the handler reaches the
            // client as whatever the pipeline makes of the exception.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Authenticates the client using a temporary ticket.
        /// </summary>
        /// <param name="request">Details of the request including the temporary ticket number.</param>
        /// <returns>Returns the ticket data for the created session.</returns>
        /// <response code="200">
        /// Sample response:
        ///
        ///     {
        ///        "ticket": "a09e725c-acc3-40a9-9f5c-13fff1e05d57",
        ///        "app": "Adaxes.PowerShellClient",
        ///        "allowedTo": ""
        ///     }
        /// </response>
        [HttpPost("authenticate/tempTicket")]
        public Task<AuthTicketInfo> Authenticate(AuthTicketTempTicketRequest request)
        {
            // The temporary ticket is exchanged by the handler; this action only guards against a
            // missing body.
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            return Mediator.Send(request);
        }

        /// <summary>
        /// Retrieves an existing ticket for the specified client application.
        /// </summary>
        /// <param name="request">Details of the request including the application for which the ticket must be obtained.</param>
        /// <returns>Returns the ticket data for the obtained session.</returns>
        /// <response code="200">
        /// Sample response:
        ///
        ///     {
        ///        "ticket": "a09e725c-acc3-40a9-9f5c-13fff1e05d57",
        ///        "app": "Adaxes.PowerShellClient",
        ///        "allowedTo": ""
        ///     }
        /// </response>
        [HttpPost("getTicket")]
        public Task<AuthTicketInfo> GetTicket(AuthTicketGetRequest request)
        {
            // No null check and no [Authorize]; the handler alone decides whether the caller may
            // obtain the ticket.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Signs out the caller from the Adaxes authentication session identified by the
        /// <see cref="AuthTicketSignOutRequest.Token"/> property of the specified
        /// <paramref name="request"/>.
        /// </summary>
        /// <param name="request">Details of the request including the ticket to delete.</param>
        /// <response code="200">No Content.</response>
        /// <remarks>
        /// Sample request:
        ///
        ///     POST /auth/signOut
        ///     Authorization: &lt;Ticket&gt;
        ///     Content-Type: application/json
        ///
        ///     {
        ///        "Token": "string"
        ///     }
        /// </remarks>
        [HttpPost("signOut")]
        [Authorize]
        public Task SignOut(AuthTicketSignOutRequest request)
        {
            // [Authorize] means the caller must already hold a valid session to sign out the one
            // named by Token.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Signs out the caller from the Adaxes authentication session identified by the specified
        /// <paramref name="token"/>.
        /// </summary>
        /// <param name="token">Token of the ticket to sign out. This is a query parameter.</param>
        /// <response code="200">No Content.</response>
        [HttpDelete]
        [Authorize]
        public Task SignOut([FromQuery]string token)
        {
            // The query-string form is mapped to the same request type as the POST route so both
            // share one handler; a missing token arrives as null.
            var request = new AuthTicketSignOutRequest { Token = token };
            return Mediator.Send(request);
        }

        /// <summary>
        /// Renews the Adaxes authentication session identified by the
        /// <see cref="AuthTicketRenewRequest.Token"/> property of <paramref name="request"/>.
        /// </summary>
        /// <param name="request">Details of the request including the ticket to be renewed.</param>
        /// <returns>A new authentication ticket identifying the renewed session.</returns>
        /// <remarks>
        /// Sample request:
        ///
        ///     POST /auth/renewTicket
        ///     Authorization: Basic
        ///     Content-Type: application/json
        ///
        ///     {
        ///        "Token": string
        ///     }
        ///
        /// </remarks>
        [HttpPost("renewTicket")]
        [Authorize]
        public Task<AuthTicketInfo> Renew(AuthTicketRenewRequest request)
        {
            return Mediator.Send(request);
        }

        /// <summary>
        /// Renews the Adaxes authentication session identified by the specified <paramref name="token"/>.
        /// </summary>
        /// <param name="token">Token of the ticket to renew. This is a query parameter.</param>
        /// <returns>A new authentication ticket identifying the renewed session.</returns>
        [HttpPatch]
        [Authorize]
        public Task<AuthTicketInfo> Renew([FromQuery]string token)
        {
            // Same mapping as the DELETE sign-out: the PATCH form reuses the POST request type,
            // and a missing token passes through as null.
            var request = new AuthTicketRenewRequest { Token = token };
            return Mediator.Send(request);
        }

        /// <summary>
        /// Creates an auth session.
        /// </summary>
        /// <param name="request">Create auth session request.</param>
        [HttpPost("sessions")]
        public Task<AuthSessionResponse> AuthSessionCreate(CreateAuthSessionRequest request)
        {
            // Starts a multi-step session; the returned id is what every "sessions/{id}/..." route
            // below expects.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Sends an answer to the security question.
        /// </summary>
        /// <remarks>
        /// The current session ID to be obtained by calling the auth/sessions endpoint.
        /// </remarks>
        /// <param name="request">Details of the request including an answer to the security question.</param>
        [HttpPost("sessions/{id}/answerSecurityQuestion")]
        [AuthSessionServiceUnavailableFilter]
        public Task<AuthSessionResponse> AuthSessionAnswerQuestion(AuthSessionAnswerQuestionRequest request)
        {
            // The id segment is bound into the request by the model binder; this action adds no
            // check of its own.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Sets a new password for a user using Adaxes Reset password functionality and obtains a result of the operation.
        /// </summary>
        /// <remarks>
        /// The current session ID to be obtained by calling the auth/sessions endpoint.
        /// </remarks>
        /// <param name="request">
        /// Details of the request including the user's new password and the allowed options for password history.
        /// </param>
        [HttpPost("sessions/{id}/setPassword")]
        [AuthSessionServiceUnavailableFilter]
        public Task<AuthSessionResponse> AuthSessionSetPassword(AuthSessionSetPasswordRequest request)
        {
            // Reset path, as opposed to changePassword below; both return different result types.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Try to change user's password.
        /// </summary>
        /// <param name="request">Details of the request including the user's new password and the allowed options for password history.</param>
        /// <returns>Operation result of changing password.</returns>
        [HttpPost("sessions/{id}/changePassword")]
        [AuthSessionServiceUnavailableFilter]
        public Task<OperationResult> AuthSessionChangePassword(AuthSessionChangePasswordRequest request)
        {
            // Returns an OperationResult rather than a session state, so the client polls the
            // result route below for the outcome.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Get result of changing password.
        /// </summary>
        /// <param name="request">Details of the request including the session ID.</param>
        /// <returns>Operation result of changing password.</returns>
        [HttpGet("sessions/{id}/changePassword/result")]
        [AuthSessionServiceUnavailableFilter]
        public Task<OperationResult> AuthSessionGetChangePasswordResult(AuthSessionGetChangePasswordResultRequest request)
        {
            // Reads the outcome of the change started by the POST changePassword route for the
            // same session id.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Generates a new password based on the user's allowed password generation policies.
        /// </summary>
        /// <param name="request">Details of the request including the ID of the current session, ID of the request's recipient, and ID of the password generation policy to use.</param>
        /// <returns>
        /// A generated password.
        /// </returns>
        [HttpPost("sessions/{id}/changePassword/generate")]
        [AuthSessionServiceUnavailableFilter]
        public Task<string> AuthSessionGenerateNewPassword(AuthSessionGenerateNewPasswordRequest request)
        {
            // Result is the plain password string in the response body.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Aggregates the total list of password composition requirements from all password policies assigned to a user.
        /// Password requirements state how "strong" (complex) a password must be.
        /// </summary>
        /// <param name="request">Details of the request including the ID of the current session and ID of the request's recipient.</param>
        /// <returns>
        /// The list of password composition requirements applicable to a user.
        /// </returns>
        [HttpGet("sessions/{id}/changePassword/requirements")]
        [AuthSessionServiceUnavailableFilter]
        public Task<PasswordRequirementDto[]> AuthSessionGetNewPasswordRequirements(AuthSessionGetNewPasswordRequirementsRequest request)
        {
            // Same method name as the spellOut action below; the two are told apart only by
            // parameter type and route.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Spells out a new password for the user.
        /// </summary>
        /// <param name="request">
        /// Details of the request including the ID of the current session, ID of the request's recipient, a new password for the user, and allowed options for password history.
        /// </param>
        [HttpPost("sessions/{id}/changePassword/spellOut")]
        [AuthSessionServiceUnavailableFilter]
        public Task<PasswordSpellOutItemDto[]> AuthSessionGetNewPasswordRequirements(AuthSessionSpellOutNewPasswordRequest request)
        {
            // Shares its name with the requirements action above; the overload resolves by request
            // type, not by name.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Obtains parameters required to generate a QR code so that the user can activate an authentication app on their mobile device.
        /// </summary>
        /// <param name="request">Details of the request.</param>
        /// <returns>
        /// The parameters for activating an authentication app.
        /// </returns>
        [HttpGet("sessions/{id}/authApps/activateParams")]
        [AuthSessionServiceUnavailableFilter]
        public Task<AuthAppActivationParamsDto> AuthSessionGetAuthAppActivateParameters([FromQuery] AuthSessionGetActivateAuthAppParamsRequest request)
        {
            // [FromQuery] binds the request from the query string, since this is a GET with no
            // body.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Verifies a user's code for activating an authentication app via API.
        /// </summary>
        /// <param name="request">Details of the request including a code to verify. </param>
        [HttpPost("sessions/{id}/authApps/verifyCode")]
        [AuthSessionServiceUnavailableFilter]
        public Task<bool> AuthSessioVerifyAuthAppCode(AuthSessionVerifyAuthAppActivationCodeRequest request)
        {
            // Returns only true or false for the code; activation itself is the separate activate
            // route.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Activate an authentication app for a user.
        /// </summary>
        /// <param name="request">Details of the request including a code to activate an authentication app.</param>
        /// <returns>
        /// Operation result of the activation.
        /// </returns>
        [HttpPost("sessions/{id}/authApps/activate")]
        [AuthSessionServiceUnavailableFilter]
        public Task<OperationResult> AuthSessionActivateAuthApp(AuthSessionActivateAuthAppRequest request)
        {
            return Mediator.Send(request);
        }

        /// <summary>
        /// Sets the Id token of an OAuth 2.0 provider for the current authentication session and returns an authentication result, the same as the <see cref="AuthSessionCreate(CreateAuthSessionRequest)"/> method.
        /// </summary>
        /// <param name="request">Details of the request including the Id token.</param>
        /// <returns>The state of the authentication session.</returns>
        [HttpPost("sessions/{id}/setOAuthIdToken")]
        [AuthSessionServiceUnavailableFilter]
        public Task<AuthSessionResponse> AuthSessionSetOAuthIdToken(AuthSessionSetOAuthIdTokenRequest request)
        {
            // Response has the same shape as session creation, so the client continues the same
            // state machine.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Removes the information about the current authentication session from the server.
        /// </summary>
        /// <remarks>
        /// The current session ID to be obtained by calling the auth/sessions endpoint.
        /// </remarks>
        /// <param name="request">Details of the request.</param>
        [HttpDelete("sessions/{id}")]
        public Task AuthSessionDelete(AuthSessionDeleteRequest request)
        {
            // No [Authorize] and no unavailable filter; anyone holding the session id reaches the
            // handler.
            return Mediator.Send(request);
        }

        /// <summary>
        /// Processes the redirection results after authentication with external providers.
        /// </summary>
        /// <remarks>
        /// The current session ID to be obtained by calling the auth/sessions endpoint.
        /// </remarks>
        /// <param name="request">Details of the request to the third-party service provider.</param>
        [HttpPost("sessions/postAuthRedirect")]
        public Task<AuthSessionResponse> AuthSessionActivateAuthApp(GetPostAuthRedirectRequest request)
        {
            // Shares its name with the authenticator-app activation action; the route and request
            // type differ.
            return Mediator.Send(request);
        }
    }
}
