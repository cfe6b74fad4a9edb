/*
 * Defines the ticket API requests and the MediatR handlers that turn them into authentication
 * tickets. Session, Windows and prototype sign-ins each obtain an authenticator from the handler
 * context, attach the caller's RSA public key when one is sent, run authentication, and check that
 * the ticket may sign in before mapping it to an AuthTicketInfo. A temp-ticket sign-in instead
 * removes the stored temp ticket and lets it create the session. Get, renew and sign-out act on an
 * existing ticket token. For Windows sign-in, authentication runs impersonated as the HTTP
 * request's authenticated identity.
 */
using MediatR;
using Microsoft.ApplicationInsights;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Options;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using LogStrings = Daldalio.Adaxes.Web.Core.Utils.LogStrings;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	/// <summary>
	/// Request to get an authentication ticket
	/// </summary>
	public class AuthTicketGetRequest : AuthTicketRequestBase, IRequest<AuthTicketInfo>
	{
	}

	/// <summary>
	/// Signs in with a prototype token
	/// </summary>
	public class AuthTicketPrototypeSignInRequest : AuthTicketSignInRequestBase
	{
		[Required]
		public string PrototypeToken { get; set; }
	}

	/// <summary>
	/// Request to renew an authentication ticket
	/// </summary>
	public class AuthTicketRenewRequest : AuthTicketRequestBase, IRequest<AuthTicketInfo>
	{
	}

	/// <summary>
	/// Base request for an existing authentication ticket
	/// </summary>
	public abstract class AuthTicketRequestBase
	{
		/// <summary>
		/// Id of the authentication ticket.
		/// </summary>
		[Required]
		public string Token { get; set; }
	}

	/// <summary>
	/// The request handler for authentication ticket requests
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<AuthTicketSessionSignInRequest, AuthTicketInfo>))]
	[ServiceRegistration(typeof(IRequestHandler<AuthTicketWindowsSignInRequest, AuthTicketInfo>))]
	[ServiceRegistration(typeof(IRequestHandler<AuthTicketPrototypeSignInRequest, AuthTicketInfo>))]
	[ServiceRegistration(typeof(IRequestHandler<AuthTicketGetRequest, AuthTicketInfo>))]
	[ServiceRegistration(typeof(IRequestHandler<AuthTicketSignOutRequest>))]
	[ServiceRegistration(typeof(IRequestHandler<AuthTicketRenewRequest, AuthTicketInfo>))]
	public class AuthTicketRequestsHandler : IRequestHandler<AuthTicketSessionSignInRequest, AuthTicketInfo>,
		IRequestHandler<AuthTicketWindowsSignInRequest, AuthTicketInfo>,
		IRequestHandler<AuthTicketPrototypeSignInRequest, AuthTicketInfo>,
		IRequestHandler<AuthTicketGetRequest, AuthTicketInfo>,
		IRequestHandler<AuthTicketSignOutRequest>,
		IRequestHandler<AuthTicketRenewRequest, AuthTicketInfo>
	{
		/// <summary>
		/// Supplies the logger, the authenticators and the authentication manager that the sign-in
		/// and get handlers use.
		/// </summary>
		private readonly AuthRequestHandlerContext handlerContext;
		/// <summary>
		/// Checks tickets before sign-in, and carries out sign-out and renewal by token.
		/// </summary>
		private readonly IAuthenticationUtils authenticationUtils;
		private readonly IHttpContextAccessor httpContextAccessor;
		/// <summary>
		/// Runs the authentication call under the request's identity during Windows sign-in.
		/// </summary>
		private readonly IImpersonator impersonator;

		public AuthTicketRequestsHandler(AuthRequestHandlerContext handlerContext,
			IAuthenticationUtils authenticationUtils,
			IHttpContextAccessor httpContextAccessor, IImpersonator impersonator)
		{
			this.authenticationUtils = authenticationUtils;
			this.httpContextAccessor = httpContextAccessor;
			this.impersonator = impersonator;
			this.handlerContext = handlerContext;
		}

		/// <summary>
		/// Signs in through an existing auth session. The authenticator is looked up by session id,
		/// and impersonation is skipped even if that authenticator supports Windows authentication.
		/// </summary>
		public Task<AuthTicketInfo> Handle(
			AuthTicketSessionSignInRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			const string methodName = "AuthController.Authenticate (sessionId)";
			handlerContext.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);

			var authenticator = handlerContext.GetAuthenticator(request.SessionId);

			// The key is attached before CreateAuthenticateTicket invokes authentication.
			EnsureSignatureKeySet(authenticator, request);
			var ticket = CreateAuthenticateTicket(authenticator, ignoreWindowAuth: true, methodName);

			// If this check throws, no ticket info is returned to the caller.
			authenticationUtils.EnsureAuthTicketIsAllowedToSignIn(ticket);

			handlerContext.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);

			return Task.FromResult(CreateAuthTicketInfo(ticket));
		}

		/// <summary>
		/// Signs in with the identity of the current HTTP request. The authenticator built for
		/// explicit credentials must implement IWindowsAuthenticator; otherwise
		/// ActionNotAllowedException is thrown.
		/// </summary>
		public Task<AuthTicketInfo> Handle(
			AuthTicketWindowsSignInRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			ExceptionHelper.ThrowIfNull(request, nameof(request));
			const string methodName = "AuthController.Authenticate (Windows)";
			handlerContext.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);

			var authenticator = handlerContext.CreateExplicitCredAuthenticator();
			if (authenticator is not IWindowsAuthenticator)
				throw new ActionNotAllowedException();

			EnsureSignatureKeySet(authenticator, request);
			// Any exception from setting the prototype token is ignored, so sign-in continues
			// without that token.
			try	{ authenticator.SetPrototypeTicketId(request.PrototypeToken); }
			catch (Exception) { }

			// Passing false lets CreateAuthenticateTicket wrap authentication in impersonation of
			// the request's identity.
			var ticket = CreateAuthenticateTicket(authenticator, ignoreWindowAuth: false, methodName);

			authenticationUtils.EnsureAuthTicketIsAllowedToSignIn(ticket);

			handlerContext.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);

			return Task.FromResult(CreateAuthTicketInfo(ticket));
		}

		/// <summary>
		/// Signs in based on a prototype ticket, using a newly created authenticator from the
		/// context.
		/// </summary>
		public Task<AuthTicketInfo> Handle(
			AuthTicketPrototypeSignInRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			const string methodName = "AuthController.Authenticate (ticketId)";
			handlerContext.Logger.Trace(LogStrings.EnterMethodTemplate, methodName);

			var authenticator = handlerContext.CreateAuthenticator();

			EnsureSignatureKeySet(authenticator, request);

			try
			{
				authenticator.SetPrototypeTicketId(request.PrototypeToken);
            }
			catch (Adsi.Exceptions.InvalidDomainException ex)
			{
				// An invalid domain for the prototype ticket reaches the client as HTTP 405,
				// carrying the original message.
				throw new WebApiException(ex.Message, HttpStatusCode.MethodNotAllowed);
            }
			var ticket = CreateAuthenticateTicket(authenticator, ignoreWindowAuth: true, methodName);

			authenticationUtils.EnsureAuthTicketIsAllowedToSignIn(ticket);

			handlerContext.Logger.Trace(LogStrings.ExitMethodTemplate, methodName);

			return Task.FromResult(CreateAuthTicketInfo(ticket));
		}

		/// <summary>
		/// Looks up an existing ticket by token. An invalid token yields a null result instead of
		/// an error.
		/// </summary>
		public Task<AuthTicketInfo> Handle(
			AuthTicketGetRequest request, CancellationToken cancellationToken)
		{
			var authTicketManager = handlerContext.GetAuthenticationManager();

			AuthenticationTicket ticket;
			try
			{
				ticket = authTicketManager.GetAuthTicket(request.Token);
			}
			catch (InvalidAuthenticationTokenException)
			{
				return Task.FromResult<AuthTicketInfo>(null);
			}

			return Task.FromResult(CreateAuthTicketInfo(ticket));
		}

		public Task Handle(
			AuthTicketSignOutRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			authenticationUtils.SignOut(request.Token);

			return Task.CompletedTask;
		}

		public Task<AuthTicketInfo> Handle(
			AuthTicketRenewRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			// The renewed ticket returned by authenticationUtils is mapped the same way as in the
			// sign-in handlers.
			return Task.FromResult(CreateAuthTicketInfo(
				authenticationUtils.Renew(request.Token)));
		}

		/// <summary>
		/// Maps a ticket to the response DTO, wrapping the user's raw SID in a Sid.
		/// </summary>
		private static AuthTicketInfo CreateAuthTicketInfo(AuthenticationTicket ticket) =>
			new(ticket.Id,
				ticket.Token,
				new Sid(ticket.UserInfo.Sid),
				ticket.ExpiresAtUtc,
				ticket.Applications);

		/// <summary>
		/// Runs authentication and translates failures. InvalidOperationException is logged and
		/// becomes DataMissingException with the same message; every other exception is logged and
		/// rethrown unchanged.
		/// </summary>
		private AuthenticationTicket CreateAuthenticateTicket(IAuthenticator authenticator,
			bool ignoreWindowAuth,
			string methodName)
		{
			// Captures the method as a delegate, so it can be wrapped without being called yet.
			var ticketProvider = authenticator.Authenticate;
			if (!ignoreWindowAuth && authenticator is IWindowsAuthenticator)
			{
				// The identity is read before wrapping, so an unauthenticated request throws here
				// before any authentication attempt.
				System.Security.Principal.IIdentity windowAuthIdentity = EnsureWindowsAuthDone();
				// The original delegate is kept in its own local because the lambda must call it.
				// Capturing the reassigned ticketProvider would make the lambda call itself.
				var ticketProviderOrig = ticketProvider;
				ticketProvider = () => impersonator.RunImpersonated(
					windowAuthIdentity, ticketProviderOrig);
			}
			try
			{
				return ticketProvider();
			}
			catch (InvalidOperationException ex)
			{
				handlerContext.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
				throw new DataMissingException(ex.Message);
			}
			catch (Exception ex)
			{
				handlerContext.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, methodName, ex);
				throw;
			}
		}

		private System.Security.Principal.IIdentity EnsureWindowsAuthDone()
		{
			var httpContext = httpContextAccessor.HttpContext;
			// Both a null identity and one that is not authenticated are rejected before
			// impersonation.
			if (httpContext.User.Identity == null || !httpContext.User.Identity.IsAuthenticated)
				throw new System.UnauthorizedAccessException();
			return httpContext.User.Identity;
		}

		private static void EnsureSignatureKeySet(IAuthenticator authenticator,
			AuthTicketSignInRequestBase request)
		{
			// A null key leaves the authenticator unchanged, which keeps request signing optional.
			if (request.SignatureKey != null)
			{
				// Converts the DTO into key parameters and hands the authenticator their
				// byte-array form.
				var keyParams = RsaPublicKey.FromDto(request.SignatureKey);
				authenticator.SetSignaturePublicKey(keyParams.ToByteArray());
			}
		}
	}

	/// <summary>
	/// Signs in with an authentication session
	/// </summary>
	public class AuthTicketSessionSignInRequest : AuthTicketSignInRequestBase
	{
		/// <summary>
		/// The session id to sign in to
		/// </summary>
		[Required]
		public string SessionId { get; set; }
	}

	/// <summary>
	/// Base request to sign in
	/// </summary>
	public abstract class AuthTicketSignInRequestBase : IRequest<AuthTicketInfo>
	{
		/// <summary>
		/// Optional public key for authenticated requests signing
		/// </summary>
		[CustomValidation(typeof(AuthTicketSignInRequestBase), nameof(ValidateSignatureKey))]
		public AccessControl.Dto.RsaPublicKeyDto SignatureKey { get; set; }

		/// <summary>
		/// Validator for signature key
		/// </summary>
		public static ValidationResult ValidateSignatureKey(AccessControl.Dto.RsaPublicKeyDto value,
			ValidationContext validationContext)
		{
			// Null is valid because the key is optional. A non-null key must pass
			// RsaPublicKey.IsValid, or validation fails with a localized message.
			if (value is null)
				return ValidationResult.Success;
			
			if (RsaPublicKey.FromDto(value).IsValid())
				return ValidationResult.Success;

			return new ValidationResult(Strings.ErrorSignatureKeyIsNotValid);
		}
	}

	/// <summary>
	/// Signs the user out
	/// </summary>
	public class AuthTicketSignOutRequest : AuthTicketRequestBase, IRequest
	{
	}
	
	/// <summary>
	/// Signs with a temporary authentication ticket
	/// </summary>
	public class AuthTicketTempTicketRequest : AuthTicketSignInRequestBase
	{
		/// <summary>
		/// Temp ticket id
		/// </summary>
		[Required]
		public string TempTicketId { get; set; }

		/// <summary>
		/// Prototype ticket ID
		/// </summary>
		public string PrototypeToken { get; set; }
	}

	/// <summary>
	/// Request handler for cases when the user has only an authenticated temporary ticket,
	/// that needs to be converted into an authentication ticket.
	/// </summary>
	[ServiceRegistration(typeof(IRequestHandler<AuthTicketTempTicketRequest, AuthTicketInfo>))]
	public class AuthTicketTempTicketRequestHandler : IRequestHandler<AuthTicketTempTicketRequest, AuthTicketInfo>
	{
		private readonly ITempTicketStorage tempTicketStorage;
		private readonly Func<RsaPublicKey, string, TempAuthTicketContext> ticketContextFactory;
		private readonly IDelayer delayer;

		/// <summary>
		/// Upper bound, in milliseconds, for the random delay when a temp ticket is missing.
		/// </summary>
		private const int maxDelayMs = 1000;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="tempTicketStorage">Temp ticket storage</param>
		/// <param name="ticketContextFactory">Ticket context factory</param>
		/// <param name="delayer">Delayer utility</param>
		public AuthTicketTempTicketRequestHandler(ITempTicketStorage tempTicketStorage,
			Func<RsaPublicKey, string, TempAuthTicketContext> ticketContextFactory,
			IDelayer delayer)
		{
			this.tempTicketStorage = tempTicketStorage;
			this.ticketContextFactory = ticketContextFactory;
			this.delayer = delayer;
		}

		public async Task<AuthTicketInfo> Handle(
			AuthTicketTempTicketRequest request, CancellationToken cancellationToken)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			// The entry is read and removed in one call, so a repeated request with the same id
			// takes the not-found path.
			var tempTicket = tempTicketStorage.GetAndRemove(request.TempTicketId);

			if (tempTicket == null)
			{
				// Waiting a random time of up to maxDelayMs means a missing id takes a varying
				// time to fail.
				await delayer.RandomDelay(maxDelayMs);
				throw new ItemNotFoundException(Resources.Strings.ErrorAuthTokenIsInvalid);
			}

			// The key stays null when no signature key is sent; the context is built with it
			// either way.
			RsaPublicKey key = null;
			if (request.SignatureKey != null)
				key = RsaPublicKey.FromDto(request.SignatureKey);

			var context = ticketContextFactory(key, request.PrototypeToken);
			// The temp ticket itself builds the auth session from the context holding the key and
			// the prototype token.
			return tempTicket.CreateAuthSession(context);
		}
	}

	/// <summary>
	/// Signs in with Windows authentication.
	/// </summary>
	public class AuthTicketWindowsSignInRequest : AuthTicketSignInRequestBase
	{
		/// <summary>
		/// Id of the prototype authentication ticket
		/// </summary>
		public string PrototypeToken { get; set; }
	}
}
