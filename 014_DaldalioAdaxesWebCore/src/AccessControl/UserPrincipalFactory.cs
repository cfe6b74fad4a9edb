using System;
using Daldalio.Remoting;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;

using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	/// <summary>
	/// Builds the request principal from the Adm-Authorization header and the service's
	/// authentication ticket. A null result means the request is anonymous. Applications decide
	/// which requests skip authentication, which application the ticket must list and whether the
	/// principal may go on.
	/// </summary>
	public class UserPrincipalFactory : IUserPrincipalFactory
	{
		private readonly ILogger logger;
		private readonly IDelayer delayer;
		private readonly ITimeZoneInfoProvider timeZoneProvider;

		public UserPrincipalFactory(ILogger logger, IDelayer delayer, ITimeZoneInfoProvider timeZoneProvider)
		{
			if (logger == null)
				throw new ArgumentNullException(nameof(logger));
			if (delayer == null)
				throw new ArgumentNullException(nameof(delayer));
			if (timeZoneProvider == null)
				throw new ArgumentNullException(nameof(timeZoneProvider));

			this.logger = logger;
			this.delayer = delayer;
			this.timeZoneProvider = timeZoneProvider;
		}

		public async Task<UserPrincipal> CreatePrincipalAsync(HttpRequest request, HttpRequestState state)
		{
			if (request == null)
				throw new ArgumentNullException(nameof(request));
			if (state == null)
				throw new ArgumentNullException(nameof(state));

			if (ShouldAuthenticationBeSkipped(request, state))
				return null;

			string authToken = request.Headers[HttpHeaders.Authorization];
			// A missing header or the literal "None" leaves the request anonymous.
			if (string.IsNullOrEmpty(authToken) || StringComparer.OrdinalIgnoreCase.Equals(authToken, "None"))
				return null;

			try
			{
				var principal = CreateUserPrincipalFromAuthToken(authToken, state);
				logger.Trace("Authenticated as: {0}, type: {1}", principal.AccountInfo.Username, "HTTP Header");
				return principal;
			}
			catch (Exception ex) when (ex is RemotingException || ex is AuthTicketInvalidOrExpiredException)
			{
				// A random wait before an invalid token or an unreachable service is answered, so
				// the response time reveals less about the token.
				await delayer.RandomDelay(1000);
				throw;
			}
		}

		/// <summary>
		/// No request skips authentication here.
		/// </summary>
		protected virtual bool ShouldAuthenticationBeSkipped(HttpRequest request, HttpRequestState state)
		{
			return false;
		}

		/// <summary>
		/// The application that the authentication ticket must list.
		/// </summary>
		protected virtual string GetApplicationName(HttpRequestState state)
		{
			return null;
		}

		/// <summary>
		/// Every principal may go on here; throws where it may not.
		/// </summary>
		protected virtual void EnsurePrincipalIsAllowed(IUserPrincipal userPrincipal, HttpRequestState state)
		{
		}

		private UserPrincipal CreateUserPrincipalFromAuthToken(string authToken, HttpRequestState state)
		{
			AuthenticationTicket authTicket = state.GetAdaxesServiceSafe().GetAuthenticationManager().GetAuthTicket(authToken);
			if (authTicket == null)
				throw new AuthTicketInvalidOrExpiredException(Strings.ErrorAuthTokenIsInvalid);

			// The ticket must list the application, or access is denied.
			string applicationName = GetApplicationName(state);
			if (applicationName != null && !authTicket.Applications.Contains(applicationName))
				throw new UnauthorizedAccessException();

			var principal = CreateUserPrincipal(authTicket);
			EnsurePrincipalIsAllowed(principal, state);
			return principal;
		}

		private static UserPrincipal CreateUserPrincipal(AuthenticationTicket authTicket)
		{
			var accountInfo = AuthenticatedUserAccountInfo.Create(authTicket.UserInfo, authTicket.LogonSession.Username);
			var identity = new GenericIdentity(authTicket.LogonSession.Username);

			// The ticket keeps the key as the blob RsaPublicKey.ToByteArray gives; without one the
			// principal gets a null key.
			RsaPublicKey key = null;
			if (authTicket.SignaturePublicKey != null)
			{
				using (var rsa = new RSACryptoServiceProvider())
				{
					rsa.ImportCspBlob(authTicket.SignaturePublicKey);
					key = new RsaPublicKey(rsa);
				}
			}

			return new UserPrincipal(identity, accountInfo, authTicket.LogonSession, authTicket.Id, key);
		}
	}
}
