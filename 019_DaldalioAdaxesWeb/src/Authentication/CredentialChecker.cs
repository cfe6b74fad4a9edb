using System;
using System.Linq;
using System.Net;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Authentication
{
	/// <summary>
	/// Represents a class that will be used for validating the credentials.
	/// </summary>
	public abstract class CredentialChecker
	{
		/// <summary>
		/// Replaceable only inside this assembly through the internal setter.
		/// </summary>
		private static CredentialChecker instance = new DefaultCredentialChecker();

		/// <summary>
		/// Gets the instance of the <see cref="CredentialChecker"/> class.
		/// </summary>
		/// <value>The <see cref="CredentialChecker"/> instance.</value>
		public static CredentialChecker Instance
		{
			get { return instance; }
			internal set { instance = value; }
		}

		/// <summary>
		/// When overriden in a derived class, validates the specified username and password.
		/// </summary>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <param name="validateCredentialOptions">The validate credentials options.</param>
		/// <param name="context">The context.</param>
		/// <returns>The validated network credentials.</returns>
		public abstract NetworkCredential ValidateUsernamePassword(string username, string password, ValidateCredentialOptions validateCredentialOptions, IHttpContext context);

		private class DefaultCredentialChecker : CredentialChecker
		{
			/// <summary>
			/// Used as a once-only flag through Interlocked.Exchange, so concurrent failures log
			/// the warning a single time.
			/// </summary>
			private int useAdaxesServiceWarningAdded = 0;

			public override NetworkCredential ValidateUsernamePassword(string username, string password, ValidateCredentialOptions validateCredentialOptions, IHttpContext context)
			{
				ExceptionHelper.ThrowIfNullOrEmpty(username, "username");
				if (validateCredentialOptions == null)
					throw new ArgumentNullException("validateCredentialOptions");

				if (validateCredentialOptions == null)
					throw new ArgumentNullException("validateCredentialOptions");
				if (context == null)
					throw new ArgumentNullException("context");

				IAdmUsernameOps usernameOps;
                IAdmService3 service;
				try
				{
					// Any failure to reach the service or its username operations leads to the
					// direct directory check below.
					service = (IAdmService3) AdaxesServiceFactory.Instance.GetNearestService(context);
					usernameOps = service.GetUsernameOps();
				}
				catch (Exception ex)
				{
					// See if it's possible to connect to an Adaxes Service
					int oldValue = System.Threading.Interlocked.Exchange(ref useAdaxesServiceWarningAdded, 1);
					if (oldValue == default(int))
					{
						LogMessageWrapperException exceptionToLog = new LogMessageWrapperException(Strings.WarningUserAdaxesValidateCredentials, ex);
						Logger.Log(MessageType.Warning, exceptionToLog);
					}

					// The Adaxes service is not available (or the account has no right to connect to it), so validate the credentials using LDAP
					PrincipalCracker principalCracker = new PrincipalCracker(username);
					NetworkCredential ldapCredentials = principalCracker.ToNetworkCredential(password);
					NetworkCredentialHelper.EnsureCredentialValid(new NtdsDirectoryIdentifier(principalCracker.NormalizedDomainName), ldapCredentials);
					return ldapCredentials;
				}

				// The security-question variant is used only when options request it and the
				// service answers the interface ping.
				if (validateCredentialOptions.SecurityQuestionOption != null)
				{
					IAdmUsernameOps4 usernameOps4;
					try
					{
						usernameOps4 = (IAdmUsernameOps4) usernameOps;
						usernameOps4.PingIAdmUsernameOps4();
					}
					catch (Exception)
					{
						usernameOps4 = null;
					}

					if (usernameOps4 != null)
						return ValidateUsernamePassword(username, password, validateCredentialOptions, usernameOps4);
				}

				// Falls back by interface level: version 2 supports alternative username
				// properties and a default domain, version 1 checks the plain credentials only.
				IAdmUsernameOps2 usernameOps2;
				try
				{
					usernameOps2 = (IAdmUsernameOps2) usernameOps;
					usernameOps2.PingIAdmUsernameOps2();
				}
				catch (Exception)
				{
					usernameOps2 = null;
				}

				if (usernameOps2 != null)
					return ValidateUsernamePassword(username, password, validateCredentialOptions.UsernameOptions, usernameOps2);

				return ValidateUsernamePassword(username, password, usernameOps);
			}

			private static NetworkCredential ValidateUsernamePassword(string username, string password, ValidateCredentialOptions validateCredentialOptions, IAdmUsernameOps4 usernameOps)
			{
				string[] usernameProperties = null;
				// An empty property list is passed as null rather than as an empty array.
				if (validateCredentialOptions.UsernameOptions.UsernameProperties.Count != 0)
					usernameProperties = validateCredentialOptions.UsernameOptions.UsernameProperties.ToArray();

				string verifiedUsername;
				usernameOps.VerifyCredentialsEx2(username, password, validateCredentialOptions.UsernameOptions.DefaultDomainName, usernameProperties, validateCredentialOptions.SecurityQuestionOption.SecurityAnswerTemplate, validateCredentialOptions.SecurityQuestionOption.SecurityUserAnswer, out verifiedUsername);
				
				return new NetworkCredential(verifiedUsername, password);
			}

			private static NetworkCredential ValidateUsernamePassword(string username, string password, UsernameOptions usernameOptions, IAdmUsernameOps2 usernameOps)
			{
				string[] usernameProperties = null;
				if (usernameOptions.UsernameProperties.Count != 0)
					usernameProperties = usernameOptions.UsernameProperties.ToArray();

				string verifiedUsername;
				usernameOps.VerifyCredentialsEx(username, password, usernameOptions.DefaultDomainName, usernameProperties, out verifiedUsername);
				return new NetworkCredential(verifiedUsername, password);
			}

			private static NetworkCredential ValidateUsernamePassword(string username, string password, IAdmUsernameOps usernameOps)
			{
				usernameOps.VerifyCredentials(username, password);

				NetworkCredential networkCredential = new NetworkCredential(username, password);

				// The Adaxes server was able to resolve the username, however there are some more data which needs to be filled in
				try
				{
					PrincipalCracker principalCracker = new PrincipalCracker(username);

					// Take care also of non-classic usernames
					if (principalCracker.Style != PrincipalStyle.Ntlm)
						return networkCredential;

					// Try to get the domain for this user
					string domainForTheUser = usernameOps.GetDomainToResolveUserName(username);

					// When the resolving domain already matches the typed one, no translation is
					// needed.
					if (StringComparer.OrdinalIgnoreCase.Equals(domainForTheUser, principalCracker.NormalizedDomainName))
						return networkCredential;

					ObjectNameTranslator translator = new ObjectNameTranslator(domainForTheUser, networkCredential);

					string relativePath = translator.Translate(username, ObjectNameType.NT4, ObjectNameType.NT4);
					PrincipalCracker relativePrincipalCracker = new PrincipalCracker(relativePath);

					// The credential is changed only after translation succeeds; a failure leaves
					// the verified name as typed.
					networkCredential.UserName = relativePrincipalCracker.Username;
					networkCredential.Domain = relativePrincipalCracker.Domain;
				}
				catch (Exception)
				{
					// Ignore any errors while trying to set the NetworkCredential
				}

				return networkCredential;
			}
		}

		/// <summary>
		/// Checks whether the used Adaxes service supports security questions on sign-in.
		/// The check is performed with the Windows identity of the <paramref name="context"/>.
		/// If that identity cannot communicate with the Adaxes service, <see langword="false"/> is returned.
		/// </summary>
		/// <param name="context">The http context, that contains the Windows identity, that we want to check for rights.</param>
		/// <returns>Returns <see langword="true"/> if the Adaxes service supports security questions on sign-in; otherwise returns <see langword="false"/>.</returns>
		public static bool DoesServiceSupportSignInSecurityQuestion(IHttpContext context)
		{
			try
			{
				IAdmService3 service = (IAdmService3) AdaxesServiceFactory.Instance.GetNearestService(context);
				IAdmUsernameOps usernameOps = service.GetUsernameOps();
				IAdmUsernameOps4 usernameOps4 = (IAdmUsernameOps4)usernameOps;
				usernameOps4.PingIAdmUsernameOps4();
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Checks whether the used Adaxes service supports security questions on password change.
		/// The check is performed with the Windows identity of the <paramref name="context"/>.
		/// If that identity cannot communicate with the Adaxes service, <see langword="false"/> is returned.
		/// </summary>
		/// <param name="context">The http context, that contains the Windows identity, that we want to check for rights.</param>
		/// <returns>Returns <see langword="true"/> if the Adaxes service supports security questions on password change; otherwise returns <see langword="false"/>.</returns>
		public static bool DoesServiceSupportChangePasswordSecurityQuestion(IHttpContext context)
		{
			try
			{
				IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);
				AdsPath rootDsePath = service.Backend.GetRootDsePath();
				// Opens the root DSE so its change-password interface can be probed; any failure
				// means the feature is reported as unsupported.
				IAdmTop rootDse = (IAdmTop) service.OpenObject(rootDsePath.ToString(), null, null, 16);
				IAdmChangePasswordOps3 changePasswordOps = (IAdmChangePasswordOps3)rootDse;
				changePasswordOps.PingIAdmChangePasswordOps3();
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
	}
}
