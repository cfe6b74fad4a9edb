/*
 * Builds the request's user principal from the Adm-Authorization header. CreatePrincipalAsync
 * returns null for the skipped handler path, for a missing or empty header, or for the anonymous
 * token None, compared case-insensitively. Otherwise it looks up the ticket through the service's
 * authentication manager and checks that the ticket covers this configuration's application. It
 * then builds the principal and checks that the configuration is available to it. Failures become
 * an HttpResponseException with status 440.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.Remoting;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	public class UserPrincipalFactory : IUserPrincipalFactory
	{
		private readonly ILogger logger;
		private readonly IDelayer delayer;
		private readonly IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker;
		private readonly IImpersonator impersonator;

		public UserPrincipalFactory(ILogger logger,
								IDelayer delayer, IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker, IImpersonator impersonator)
		{
			if (logger == null)
			{
				throw new ArgumentNullException("logger");
			}
			if (delayer == null)
			{
				throw new ArgumentNullException("delayer");
			}
			if (configurationAvailabilityChecker == null)
			{
				throw new ArgumentNullException("configurationAvailabilityChecker");
			}

			if (impersonator == null)
			{
				throw new ArgumentNullException("impersonator");
			}

			this.logger = logger;
			this.delayer = delayer;
			this.configurationAvailabilityChecker = configurationAvailabilityChecker;
			this.impersonator = impersonator;
		}

		public async Task<IUserPrincipal> CreatePrincipalAsync(HttpRequestMessage request, WebUIConfiguration configuration, IAdaxesService adaxesService)
		{
			if (request == null)
				throw new ArgumentNullException("request");

			if (configuration == null)
				throw new ArgumentNullException("configuration");

			if (adaxesService == null)
				throw new ArgumentNullException("adaxesService");

			// Requests to the skipped handler get no principal at all, even if they carry a token.
			if (ShouldAuthenticationBeSkipped(request))
			{
				return null;
			}

			try
			{
				var authTokenString = GetAuthTokenFromHeader(request);
				if (!string.IsNullOrEmpty(authTokenString))
				{
					if (StringComparer.OrdinalIgnoreCase.Equals(authTokenString, "None"))
					{
						return null; //Anonymous user detected. Use null IUserPrincipal.
					}

					HttpResponseMessage errorResponse;
					try
					{
						var userPrincipal = CreateUserPrincipalFromAuthToken(authTokenString, configuration, adaxesService);
						logger.Trace("Authenticated as: {0}, type: {1}", userPrincipal.AccountInfo.Username, "HTTP Header");
						return userPrincipal;
					}

						// RemotingException - service hosts inaccessible, for example.
					catch (RemotingException remotingEx)
					{
						errorResponse = request.CreateErrorResponse((HttpStatusCode)440, remotingEx.Message);
					}
						// AuthTokenInvalidException - auth token was specified but no ticket was found for it.
					catch (AuthTokenInvalidException authTokenEx)
					{
						errorResponse = request.CreateErrorResponse((HttpStatusCode)440, authTokenEx.Message);
					}

					// Only these two failures wait here; an UnauthorizedAccessException from the
					// application check reaches the outer catch with no delay.
					// AuthTokenInvalidException is a subclass of it but is caught by the inner
					// handler first.
					await delayer.RandomDelay(1000);

					throw new HttpResponseException(errorResponse);
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				// Also reached for a ticket whose Applications do not include the configuration
				// name; that case is answered with status 440 without the random delay.
				throw new HttpResponseException(request.CreateErrorResponseMessage(ex, (HttpStatusCode)440));
			}

			return null;
		}
		
		private static bool ShouldAuthenticationBeSkipped(HttpRequestMessage request)
		{
			try
			{
				// Reading Segments of a relative URI would throw, so relative URIs are never
				// skipped; any exception while inspecting the URI also lets authentication go
				// ahead.
				if (request.RequestUri.IsAbsoluteUri)
				{
					string[] uriSegments = request.RequestUri.Segments;
					if (uriSegments.Length != 0)
					{
						string lastUriSegment = uriSegments[uriSegments.Length - 1];
						// Only the last segment is compared, ignoring case; a trailing slash makes
						// that segment end in a slash, so it no longer matches.
						if (StringComparer.OrdinalIgnoreCase.Equals(lastUriSegment, "SelfServiceClientInfoProvider.ashx"))
						{
							return true;
						}
					}
				}
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private static string GetAuthTokenFromHeader(HttpRequestMessage request)
		{
			IEnumerable<string> headerValues;
			if (request.Headers.TryGetValues("Adm-Authorization", out headerValues) && headerValues != null)
			{
				// Only the first header value is used; a header present with no values falls
				// through to null.
				foreach (var headerValue in headerValues)
				{
					return headerValue;
				}
			}
			return null;
		}

		private IUserPrincipal CreateUserPrincipalFromAuthToken(string authToken, WebUIConfiguration configuration, IAdaxesService adaxesService)
		{
			AuthenticationTicket authTicket = adaxesService.GetAuthenticationManager().GetAuthTicket(authToken);

			// A null ticket means the token is unknown, which the caller turns into a delayed 440
			// response.
			if (authTicket == null)
			{
				throw new AuthTokenInvalidException(Strings.ErrorAuthTokenIsInvalid);
			}

			if (!authTicket.Applications.Contains(configuration.Name))
			{
				throw new UnauthorizedAccessException();
			}

			var principal = CreateUserPrincipal(authTicket);
			configurationAvailabilityChecker.EnsureIsAvailableForUser(principal, configuration);

			return principal;
		}

		private UserPrincipal CreateUserPrincipal(AuthenticationTicket authTicket)
		{
			// The logon session user name feeds both the account info and the GenericIdentity
			// name, so the identity keeps the name used at logon even when the account info holds
			// the implicit UPN.
			var accountInfo = AuthenticatedUserAccountInfo.Create(authTicket.UserInfo, authTicket.LogonSession.Username);
			var identity = new GenericIdentity(authTicket.LogonSession.Username);

			RsaPublicKey key = null;
			// If the ticket has no signature public key, the principal gets a null key.
			if (authTicket.SignaturePublicKey.HasValue)
			{
				key = new RsaPublicKey();
				key.Modulus = authTicket.SignaturePublicKey.Value.Modulus;
				key.Exponent = authTicket.SignaturePublicKey.Value.Exponent;
			}

			return new UserPrincipal(identity, accountInfo, authTicket.LogonSession, key);
		}
	}
}
