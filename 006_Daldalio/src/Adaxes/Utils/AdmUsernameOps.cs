using System.Security.Principal;

using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Remoting;
using Daldalio.Remoting;

namespace Daldalio.Adaxes.Utils
{
	/// <summary>
	/// Provides operations to manipulate the username.
	/// </summary>
	public sealed class AdmUsernameOps : MarshalByRefObjectBase, IAdmUsernameOps5
	{
		/// <summary>
		/// Gets the name of a domain that can be used initially to resolve the
		/// specified username.
		/// </summary>
		/// <param name="username">The username to resolve.</param>
		/// <returns>The name of a resolution domain.</returns>
		/// <exception cref="UsernameIsAmbiguousException">The username is
		/// invalid or ambiguous.</exception>
		/// <remarks>
		/// This method can recognize all valid username formats.
		/// </remarks>
		string IAdmUsernameOps.GetDomainToResolveUserName(string username)
		{
			// The domain comes from resolution when it is known. Otherwise it is parsed out of the
			// normalized name.
			ExceptionHelper.ThrowIfNullOrEmpty( username, "username" );

			ResolvedUsername resolved = ResolvedUsername.Resolve( username, (ResolveUsernameOptions)null );
			if ( resolved.Domain != null )
				return resolved.Domain.Name;

			PrincipalCracker cracker = new PrincipalCracker( resolved.NormalizedName );
			return cracker.Domain;
		}

		/// <summary>
		/// Verifies specified user credentials.
		/// </summary>
		/// <param name="usernameArg">Domain\username or user@domain [and ADSI
		/// path to directory partition description object]. <c>DOMAIN</c>
		/// can not be equal to any NT services (e.g. IIS). ADSI path will be
		/// taken from AD if not specified.</param>
		/// <param name="passwordArg">The user domain password.</param>
		/// <exception cref="DirectoryException">There was an error in ADSI or
		/// LDAP specific operations.</exception>
		/// <exception cref="UserPasswordExpiredException"><c>usernameArg</c> is
		/// valid but credentials are not and password has been expired.
		/// </exception>
		///	<exception cref="UserPasswordMustChangeException"><c>usernameArg</c>
		///	is valid but credentials are not and password should be changed.
		///	</exception>
		/// <exception cref="LogonException">A user logon error.
		/// <para><c>usernameArg</c> is invalid or not
		/// resolvable</para>
		/// <para>or</para>
		/// <para>Unknown user, user authentication failure, etc</para>
		/// </exception>
		public void VerifyCredentials( string usernameArg, string passwordArg )
		{
			// This calls through IAdmUsernameOps3 and then IAdmUsernameOps5, with no default
			// domain, no properties and no security answer. The normalized name is discarded.
			string normalizedUserNameArg;
			((IAdmUsernameOps3)this).VerifyCredentialsEx( usernameArg, passwordArg,
				null, null, out normalizedUserNameArg );
		}

		/// <summary>
		/// Verifies specified user credentials. This method can resolve additional
		/// username properties.
		/// </summary>
		/// <param name="usernameArg">Domain\username or user@domain [and ADSI
		/// path to directory partition description object]. <c>DOMAIN</c>
		/// can not be equal to any NT services (e.g. IIS). ADSI path will be
		/// taken from AD if not specified.</param>
		/// <param name="passwordArg">The user domain password.</param>
		///	<param name="defaultDomainArg">The domain to use if not specified
		///	in a username.</param>
		///	<param name="usernamePropertiesArg">The names of properties to
		///	resolve from a username.</param>
		///	<param name="normalizedUserNameArg">The normalized username obtained
		///	after username resolving and mapping used to verify credentials
		///	(e.g. domain\login).</param>
		/// <exception cref="DirectoryException">There was an error in ADSI or
		/// LDAP specific operations.</exception>
		/// <exception cref="UserPasswordExpiredException"><c>usernameArg</c> is
		/// valid but credentials are not and password has been expired.
		/// </exception>
		///	<exception cref="UserPasswordMustChangeException"><c>usernameArg</c>
		///	is valid but credentials are not and password should be changed.
		///	</exception>
		/// <exception cref="LogonException">A user logon error.
		/// <para><c>usernameArg</c> is invalid or not
		/// resolvable</para>
		/// <para>or</para>
		/// <para>Unknown user, user authentication failure, etc</para>
		/// </exception>
		public void VerifyCredentialsEx( string usernameArg, string passwordArg,
			string defaultDomainArg, string[] usernamePropertiesArg,
			out string normalizedUserNameArg )
		{
			((IAdmUsernameOps5)this).VerifyCredentialsEx2( usernameArg, passwordArg,
				defaultDomainArg, usernamePropertiesArg, null, null,
				out normalizedUserNameArg );
		}

		public void PingIAdmUsernameOps2()
		{
		}

		/// <summary>
		/// Resolves the username for logon.
		/// </summary>
		/// <param name="usernameArg">Full or simple user name.</param>
		/// <param name="passwordArg">The user password.</param>
		/// <returns>A user info of the logon session.</returns>
		/// <exception cref="DirectoryException">There was an error in ADSI or
		/// LDAP specific operations.</exception>
		/// <exception cref="UserPasswordExpiredException">Password has been
		/// expired.</exception>
		///	<exception cref="UserPasswordMustChangeException">Password should be
		///	changed.</exception>
		/// <exception cref="LogonException">A user logon error.</exception>
		public IAdmUserInfo ResolveUsername( string usernameArg, string passwordArg )
		{
			// default(ADS_AUTHENTICATION_ENUM) passes the enum's zero value, so no authentication
			// flags are set.
			return ClientLogonService.Instance.Logon(
				usernameArg, passwordArg, default( ADS_AUTHENTICATION_ENUM ) ).GetUserInfo();
		}

		/// <summary>
		/// Verifies specified user credentials. This method can resolve additional
		/// username properties and has an additional parameter to verify
		/// Legacy Security Question results.
		/// </summary>
		/// <param name="usernameArg">Domain\username or user@domain [and ADSI
		/// path to directory partition description object]. <c>DOMAIN</c>
		/// can not be equal to any NT services (e.g. IIS). ADSI path will be
		/// taken from AD if not specified.</param>
		/// <param name="passwordArg">The user domain password.</param>
		///	<param name="defaultDomainArg">The domain to use if not specified
		///	in a username.</param>
		///	<param name="usernamePropertiesArg">The names of properties to
		///	resolve from a username.</param>
		///	<param name="securityAnswerTemplateArg">The template for the expected security answer defined by Legacy Security Question method.</param>
		///	<param name="securityUserAnswerArg">The answer that a user made.</param>
		///	<param name="normalizedUserNameArg">The normalized username obtained
		///	after username resolving and mapping used to verify credentials
		///	(e.g. domain\login).</param>
		/// <exception cref="DirectoryException">There was an error in ADSI or
		/// LDAP specific operations.</exception>
		/// <exception cref="UserPasswordExpiredException"><c>usernameArg</c> is
		/// valid but credentials are not and password has been expired.
		/// </exception>
		///	<exception cref="UserPasswordMustChangeException"><c>usernameArg</c>
		///	is valid but credentials are not and password should be changed.
		///	</exception>
		/// <exception cref="LogonException">A user logon error.
		/// <para><c>usernameArg</c> is invalid or not
		/// resolvable</para>
		/// <para>or</para>
		/// <para>Unknown user, user authentication failure, etc</para>
		/// </exception>
		public void VerifyCredentialsEx2(
			string usernameArg, string passwordArg, string defaultDomainArg,
			string[] usernamePropertiesArg, string securityAnswerTemplateArg, string securityUserAnswerArg,
			out string normalizedUserNameArg )
		{
			ResolveUsernameOptions options = new ResolveUsernameOptions( defaultDomainArg,
				usernamePropertiesArg );
			CredentialVerifier verifier;
			try
			{
				verifier = CredentialVerifier.Create( usernameArg, options );
			}
			catch( UsernameIsAmbiguousException )
			{
				throw new LogonFailureException( LogonFailureReason.UsernameIsAmbiguous );
			}
			catch( InvalidUsernameException )
			{
				throw new LogonFailureException( LogonFailureReason.InvalidCredentials );
			}

			// The security answer is checked only when a template is given. It is checked before
			// the password, so a failed answer means the password is never tried.
			if ( !string.IsNullOrEmpty( securityAnswerTemplateArg ) )
			{
				verifier.VerifySecurityAnswer( securityAnswerTemplateArg, securityUserAnswerArg );
			}

			verifier.VerifyPassword( passwordArg );

			// This is reached only after both checks succeed.
			normalizedUserNameArg = verifier.Username.NormalizedName;
		}

		public void PingIAdmUsernameOps4()
		{
		}

		/// <summary>
		/// Resolves the username and returns the user info.
		/// </summary>
		/// <param name="admLogonSession">The initialized log-on session.</param>
		/// <returns>A user info of the logon session.</returns>
		/// <exception cref="DirectoryException">There was an error in ADSI or
		/// LDAP specific operations.</exception>
		/// <exception cref="UserPasswordExpiredException">Password has been
		/// expired.</exception>
		///	<exception cref="UserPasswordMustChangeException">Password should be
		///	changed.</exception>
		/// <exception cref="LogonException">A user logon error.</exception>
		public IAdmUserInfo ResolveUsername( IAdmLogonSession admLogonSession )
		{
			ExceptionHelper.ThrowIfNull( admLogonSession, "admLogonSession" );

			// The session must be an AdmLogonSession. Any other implementation throws
			// InvalidCastException.
			return ((AdmLogonSession)admLogonSession).InnerSession.GetUserInfo();
		}

		public void PingIAdmUsernameOps5()
		{
		}
	}
}
