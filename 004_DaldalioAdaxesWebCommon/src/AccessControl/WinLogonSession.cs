using System;
using System.Security.Principal;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	/// <summary>
	/// A logon session identified only by a username string, on top of the account info held by the
	/// base session.
	/// </summary>
	public class WinLogonSession : LogonSession
	{
		string username;

		public WinLogonSession(string username, AuthenticatedUserAccountInfo accountInfo)
			: base(accountInfo)
		{
			// A null or empty username throws here, so CreatePrincipal always builds its identity
			// from a non-empty name.
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(username, "username");
			this.username = username;
		}

		/// <summary>
		/// Creates a <see cref="UserPrincipal"/> bound to this session.
		/// </summary>
		/// <param name="principalContextOperationExecutor">
		/// Used to perform directory service operations that rely on a privileged 
		/// <see cref="Daldalio.Adaxes.Adsi.DirSession"/> object. This argument enables deferred 
		/// loading of properties of the returned principal object.
		/// </param>
		/// <returns>
		/// The <see cref="UserPrincipal"/> object bound to this session.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="principalContextOperationExecutor"/> is <b>null</b>.
		/// </exception>
		/// <threadsafety static="true" instance="true"/>
		public override IUserPrincipal CreatePrincipal(IPrincipalContextOperationExecutor principalContextOperationExecutor)
		{
			if (principalContextOperationExecutor == null)
			{
				throw new ArgumentNullException("principalContextOperationExecutor");
			}

			// GenericIdentity carries only the name; account details come from AccountInfo, and
			// the executor allows properties to be loaded later.
			IIdentity identity = new GenericIdentity(username);
			return new UserPrincipal(identity, AccountInfo, principalContextOperationExecutor, null, false);
		}
	}
}
