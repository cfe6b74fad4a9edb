using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using System.Net;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Security
{
	/// <summary>
	/// Serializable so the identity can be stored in session state. The credential field is
	/// excluded, so a deserialized forms identity has a null Credential while its name and
	/// authentication type survive.
	/// </summary>
	[Serializable]
	public class UserIdentity : IIdentity
	{
		private const string windowsAuthenticationType = "windows";
		private const string formsAuthenticationType = "forms";

		private string userName;
		/// <summary>
		/// NonSerialized: the password-bearing credential is never written out with the identity
		/// and is null after a round trip.
		/// </summary>
		[NonSerialized]
		private NetworkCredential credential;
		private AuthenticationType authenticationType;

		/// <summary>
		/// Initializes a new instance of the <see cref="UserIdentity"/> class without any user 
		/// credential. This <see cref="UserIdentity"/> instance represents an anonymous user.
		/// </summary>
		public UserIdentity()
		{
			authenticationType = AuthenticationType.None;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserIdentity"/> class with the 
		/// specified name and the current user's password.
		/// </summary>
		/// <param name="name">User account name</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
		public UserIdentity(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			userName = name;
			authenticationType = AuthenticationType.Windows;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserIdentity"/> class with the 
		/// specified name and password.
		/// </summary>
		/// <param name="name">User account name</param>
		/// <param name="password">User account password</param>
		/// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/> 
		/// or <paramref name="password"/> is <see langword="null"/>.
		/// </exception>
		public UserIdentity(string name, string password)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			if (password == null)
			{
				throw new ArgumentNullException("password");
			}

			userName = name;
			PrincipalCracker cracker = new PrincipalCracker(userName);
			// PrincipalCracker splits the account name into user and domain parts for the
			// credential. Only the forms constructor sets a credential; Windows and anonymous
			// identities keep it null.
			credential = cracker.ToNetworkCredential(password);

			authenticationType = AuthenticationType.Forms;
		}

		/// <summary>
		/// Gets the name of the current user.
		/// </summary>
		/// <value>A string associated with the iIdentity object for a user.</value>
		public string Name
		{
			get { return userName; }
		}

		/// <summary>
		/// Gets the type of authentication used.
		/// </summary>
		/// <value>The type of authentication used to identify the user.</value>
		string IIdentity.AuthenticationType
		{
			get
			{
				if (authenticationType == AuthenticationType.Windows)
					return windowsAuthenticationType;
				if (authenticationType == AuthenticationType.Forms)
					return formsAuthenticationType;
				// Anonymous identities report an empty authentication type string, not null.
				return  string.Empty;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this user is authenticated.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if the user was authenticated; otherwise, <see langword="false"/>.
		/// </value>
		public bool IsAuthenticated
		{
			// Windows and forms identities both count as authenticated; only the parameterless
			// constructor yields an unauthenticated one.
			get { return authenticationType != AuthenticationType.None; }
		}

		/// <summary>
		/// Gets a value indicating named of the authentication type.
		/// </summary>
		/// <value>
		/// One of the <see cref="AuthenticationType"/> values.
		/// </value>
		public AuthenticationType AuthenticationType
		{
			get { return authenticationType; }
		}

		/// <summary>
		/// Gets the credentials of this user.
		/// </summary>
		/// <value>The credentials of this user.</value>
		public NetworkCredential Credential
		{
			get { return credential; }
		}

		/// <summary>
		/// Gets the registered domain of this user.
		/// </summary>
		/// <value>The registered domain of this user.</value>
		public string Domain
		{
			get
			{
				// Recomputed from Name on every call. For an anonymous identity Name is null, and
				// the cracker receives null.
				PrincipalCracker cracker = new PrincipalCracker(Name);
				return cracker.Domain;
			}
		}
	}
}
