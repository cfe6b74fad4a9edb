using System;
using System.Net;
using System.Security.Principal;
using Daldalio.Lorverio.Utils;

namespace Daldalio.Lorverio.Web.Authentication
{
	/// <summary>
	/// The <see cref="UserIdentity"/> class.
	/// </summary>
	[Serializable]
	public class UserIdentity : IIdentity
	{
		/// <summary>
		/// The <see cref="windowsAuthenticationType"/> field.
		/// </summary>
		private const string windowsAuthenticationType = "windows";

		/// <summary>
		/// The <see cref="formsAuthenticationType"/> field.
		/// </summary>
		private const string formsAuthenticationType = "forms";

		/// <summary>
		/// <para>The <c>userName</c> field.</para>
		/// <para>The name of the user.</para>
		/// </summary>
		private string userName;

		/// <summary>
		/// The <see cref="credential"/> field.
		/// </summary>
		[NonSerialized]
		private NetworkCredential credential;

		/// <summary>
		/// The <see cref="authenticationType"/> field.
		/// </summary>
		private AuthenticationType authenticationType;

		/// <summary>
		/// <para>Initializes a new instance of the <see cref="UserIdentity"/> class.</para>
		/// </summary>
		public UserIdentity()
		{
			// With no name given the identity counts as unauthenticated and Name stays null.
			this.authenticationType = AuthenticationType.None;
		}

		/// <summary>
		/// <para>Initializes a new instance of the <see cref="UserIdentity"/> class.</para>
		/// </summary>
		/// <param name="name">The name of the user.</param>
		public UserIdentity(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			this.userName = name;
			// A name alone marks a Windows login, which carries no credential.
			this.authenticationType = AuthenticationType.Windows;
		}

		/// <summary>
		/// <para>Initializes a new instance of the <see cref="UserIdentity"/> class.</para>
		/// </summary>
		/// <param name="name">The name of the user.</param>
		/// <param name="password">the password of the user.</param>
		public UserIdentity(string name, string password)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			if (password == null)
				throw new ArgumentNullException("password");

			// The name is stored before the cracker is built, because the cracker reads the field
			// rather than the parameter.
			this.userName = name;
			PrincipalCracker pc = new PrincipalCracker(userName);
			// The credential field is not serialized, so after deserialization Credential returns
			// null even though the type stays Forms; code that uses it must allow for that.
			this.credential = pc.ToNetworkCredential(password);
			// The type is set last, so it becomes Forms only when building the credential did not
			// throw.
			this.authenticationType = AuthenticationType.Forms;
		}

		#region IIdentity Members

		/// <summary>
		/// Returns the name of the identity.
		/// </summary>
		public string Name
		{
			get { return userName; }
		}

		/// <summary>
		/// Returns the type of authentication used.
		/// </summary>
		string IIdentity.AuthenticationType
		{
			get
			{
				// An identity of type None reports an empty string, never null.
				if (authenticationType == AuthenticationType.Windows)
					return windowsAuthenticationType;
				else if (authenticationType == AuthenticationType.Forms)
					return formsAuthenticationType;
				else return String.Empty;
			}
		}

		/// <summary>
		/// Returns a value indicating whether the user has been authenticated.
		/// </summary>
		public bool IsAuthenticated
		{
			// Both Windows and Forms identities count as authenticated.
			get { return (authenticationType != AuthenticationType.None); }
		}

		#endregion

		/// <summary>
		/// Gets the <b>AuthenticationType</b> property.
		/// </summary>
		public AuthenticationType AuthenticationType
		{
			get { return authenticationType; }
		}

		/// <summary>
		/// Gets the <b>Credential</b> property.
		/// </summary>
		public NetworkCredential Credential
		{
			get { return credential; }
		}

		/// <summary>
		/// Gets the <b>Domain</b> property.
		/// </summary>
		public string Domain
		{
			get
			{
				// The domain is worked out from Name on every read and is never cached.
				PrincipalCracker pc = new PrincipalCracker(Name);
				return pc.Domain;
			}
		}
	}
}
