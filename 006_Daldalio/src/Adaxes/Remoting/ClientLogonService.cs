/*
 * Turns a logon request, an authentication token, a directory user object or the calling thread's
 * Windows identity into an IClientLogonSession, choosing the session type by where the account
 * lives. Logon is the main entry point. The no-authentication flag leads to an anonymous session,
 * and an empty username leads to the thread's own identity. Otherwise the password is verified,
 * and the resolved name decides between a domain-account session and an LDAP lookup against a
 * domain that isn't managed. The service keeps no state, and one shared instance is exposed
 * through Instance.
 */
using System;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using System.Threading;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
	internal class ClientLogonService : IClientLogonService
	{
		/// <summary>
		/// The checks run in a fixed order. The no-authentication flag wins over any username, and
		/// a null or empty username means the caller's own Windows identity, so the password is
		/// ignored in both of those cases.
		/// </summary>
		public IClientLogonSession Logon(
			string username,
			string password,
			ADS_AUTHENTICATION_ENUM authOptions)
		{
			if ((authOptions & ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION) != 0)
			{
				return CreateForAnonymous(authOptions);
			}

			if (string.IsNullOrEmpty(username))
			{
				return CreateForCurrentUser(authOptions);
			}

			try
			{
				// Resolves the name with a null second argument and then checks the password. A
				// username that can't be parsed surfaces as InvalidUsernameException and is
				// reported below as invalid credentials.
				CredentialVerifier credsVerifier = CredentialVerifier.Create(username, null);
				credsVerifier.VerifyPassword(password);

				// A resolved name that carries a Domain becomes a domain-account session. When
				// Domain is null the account is looked up over LDAP instead, which is why the
				// password is passed on.
				if (credsVerifier.Username.Domain != null)
				{
					return CreateFor(credsVerifier.Username, authOptions);
				}

				return CreateForUnmanagedDomainAccount(credsVerifier.Username, password,
					authOptions);
			}
			catch (InvalidUsernameException)
			{
				throw new LogonFailureException(LogonFailureReason.InvalidCredentials);
			}
			catch (LogonFailureException)
			{
				// Logon failures already carry their reason, so they pass through unchanged
				// instead of being wrapped by the COM branch below.
				throw;
			}
			catch (COMException comEx)
			{
				// Any other COM failure is rewrapped with a message naming the username and the
				// inner message, a fixed HRESULT built from a Win32 code, and the original
				// exception as the inner exception.
				string message = ExceptionHelper.FormatMessage(
					AdsiStrings.UserCanNotLoginTemplate, username, comEx.Message);
				throw new DirectoryComException(
					FormattedMessageUtils.EnsureAccuracy(message), ComHresult.FromWin32(1326), comEx);
			}
		}

		public IClientLogonSession CreateFor(
			AuthenticationToken authToken)
		{
			// An anonymous token gives an anonymous session whatever the rest of the token holds.
			if (authToken.UserSid.IsWellKnown(WellKnownSidType.AnonymousSid))
			{
				return CreateForAnonymous(authToken.AuthOptions);
			}

			Sid domainSid = authToken.UserSid.AccountDomainSid;
			// A match needs a domain that is operating and whose SID equals the account-domain
			// part of the user SID. Registered domains that aren't operating are skipped, so their
			// accounts fall through to an unmanaged-domain session.
			foreach (ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
			{
				if (managedDomain.Status.IsOperating)
				{
					if (managedDomain.SecurityIdentifier.Equals(domainSid))
					{
						return new DomainAccountLogonSession(
							authToken.UserSid, authToken.Username, authToken.AuthOptions);
					}
				}
			}

			return new UnmanagedDomainAccountLogonSession(
				authToken.Username, authToken.UserSid, authToken.AuthOptions);
		}

		public IClientLogonSession CreateFor(
			ResolvedUsername username,
			ADS_AUTHENTICATION_ENUM authOptions)
		{
			return new DomainAccountLogonSession(username, authOptions);
		}

		public IClientLogonSession CreateFor(IADsUser user, ADS_AUTHENTICATION_ENUM authOptions = 0)
		{
			IAdmObject admUser = (IAdmObject)user;
			Sid objectSid = AdsiHelper.GetSidAttributeValue(admUser, "objectSid");
			string usernameWithDomain;
			// With a sAMAccountName, the name is built in Kerberos style against the object's
			// managed domain. Without one, it falls back to AdsiHelper's username with domain
			// name. The SID always comes from objectSid.
			string sAMAccountName = AdsiHelper.GetAttributeValue<string>(admUser, "sAMAccountName", null);
			if (!string.IsNullOrEmpty(sAMAccountName))
			{
				ManagedDomain managedDomain = ManagedDomainServices.GetManagedDomainFor(admUser);
				usernameWithDomain = PrincipalCracker.ToKerberosStyleName(sAMAccountName, managedDomain.Name);
			}
			else
			{
				usernameWithDomain = AdsiHelper.GetUsernameWithDomainName(admUser);
			}

			return new DomainAccountLogonSession(objectSid, usernameWithDomain, authOptions);
		}

		public IClientLogonSession CreateForUnmanagedDomainAccount(
			ResolvedUsername username,
			string password, ADS_AUTHENTICATION_ENUM authOptions)
		{
			// Finds a directory server for the name's domain, translates the account name into an
			// object path, binds with the supplied credentials and reads only objectSid. With a
			// null password no NetworkCredential is built, so both the translation and the bind
			// get null credentials.
			PrincipalCracker principalCracker = new PrincipalCracker(username.NormalizedName);
			NtdsDirectoryIdentifier ldapDirectoryIdentifier =
				DirectoryIdentifierPortResolver.Resolve(principalCracker.Domain);

			NetworkCredential networkCredential = null;
			if (password != null)
			{
				networkCredential = new NetworkCredential(
					username.NormalizedName, password, principalCracker.Domain);
			}

			AdsPath userPath = ObjectNameTranslator.TranslateAccountNameToPath(
				username.NormalizedName, networkCredential, ldapDirectoryIdentifier.Server);

			// The connection is disposed on every exit, including the throws below.
			using (LdapConnection connection =
				new LdapConnectionBuilder(ldapDirectoryIdentifier).Build())
			{
				connection.Bind(networkCredential);

				LdapSearchHelper searchHelper = new LdapSearchHelper(connection);

				SearchResultEntry entry = searchHelper.FetchSingleEntry(
					userPath.DN, true, new [] {"objectSid"});

				// A missing entry, or an entry with no objectSid value, both count as invalid
				// credentials rather than as a lookup error.
				if (entry == null)
				{
					throw new LogonFailureException(LogonFailureReason.InvalidCredentials);
				}

				if (!entry.Attributes.Contains("objectSid") || entry.Attributes["objectSid"].Count == 0)
				{
					throw new LogonFailureException(LogonFailureReason.InvalidCredentials);
				}

				Sid objectSid = new Sid(
					LdapSearchHelper.GetBinaryValue(entry, "objectSid", true), 0);

				return new UnmanagedDomainAccountLogonSession(username.NormalizedName, objectSid, authOptions);
			}
		}

		public IClientLogonSession CreateForCurrentUser(ADS_AUTHENTICATION_ENUM authOptions)
		{
			// Requires an authenticated Windows identity. A null principal, a non-Windows identity
			// and an unauthenticated identity all throw the same SecurityException.
			IPrincipal currentUserPrincipal = Thread.CurrentPrincipal;

			if (currentUserPrincipal == null)
			{
				throw new SecurityException(
					Strings.ErrorAnonymousCallsAreNotAllowed);
			}

			WindowsIdentity currentUserWindowsIdentity = currentUserPrincipal.Identity as WindowsIdentity;

			if (currentUserWindowsIdentity == null ||
				!currentUserWindowsIdentity.IsAuthenticated)
			{
				throw new SecurityException(
					Strings.ErrorAnonymousCallsAreNotAllowed);
			}

			return new CurrentUserLogonSession(currentUserWindowsIdentity, authOptions);
		}

		public IClientLogonSession CreateForAnonymous(ADS_AUTHENTICATION_ENUM authOptions)
		{
			// The no-authentication flag is OR-ed in, so an anonymous session's AuthOptions carry
			// it even when reached from CreateFor with a token that lacks it.
			return new AnonymousLogonSession(authOptions | ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION);
		}

		private static readonly ClientLogonService instance = new ClientLogonService();

		public static IClientLogonService Instance => instance;
	}
}
