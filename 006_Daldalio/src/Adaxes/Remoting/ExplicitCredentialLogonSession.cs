using Daldalio.Adaxes;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
	/// <summary>
	/// An AdmSession implementation that allows to log on with explicit user
	/// credentials. Note that only the user name is used to get the user's
	/// SID, all the other credential parts, such as password and domain, are
	/// ignored.
	/// </summary>
	internal class ExplicitCredentialLogonSession : ClientLogonSession
	{
		Sid clientSid;
		string normalizedUsername;
		AdsPath userPath;

		/// <summary>
		/// Initializes a new instance of the ExplicitCredentialLogonSession class.
		/// </summary>
		/// <param name="normalizedUsername">Username with which logon is performed.</param>
		/// <param name="authOptions">Authentication options to be used with each ADSI call from within the session.</param>
		public ExplicitCredentialLogonSession(string normalizedUsername, ADS_AUTHENTICATION_ENUM authOptions)
			: base(authOptions)
		{
			this.normalizedUsername = normalizedUsername;

			// Only objectSid is requested from the search; the search result's AdsPath is also
			// read below, so the lookup must still return the object's path.
			AdmSearchResult personSearchResult = Daldalio.Adaxes.AccessControl.Auth.ResolvedUsername.Resolve(normalizedUsername).GetProperties(new string[] { "objectSid" });
			if (personSearchResult == null)
			{
				// A missing account fails construction with a COM-style exception built from Win32
				// code 0x2030, so no session ever exists without a resolved SID and path.
				throw new ComExceptionBuilder(Interop.ComHresult.FromWin32(0x2030), null)
					.CreateException();
			}

			// The property can be absent even when the object is found, so its presence is checked
			// before the cast below.
			if (personSearchResult.ContainsProperty("objectSid") == false)
			{
				throw new PropertyNotInCacheExceptionBuilder("objectSid").CreateException();
			}

			// The objectSid value is read as a byte array and parsed from offset 0.
			this.clientSid = new Sid((byte[])personSearchResult.Properties["objectSid"].Value, 0);
			// The path is captured once at logon; every later BindToObject call binds to this
			// account's object, whatever the session is asked for.
			this.userPath = personSearchResult.AdsPath;
		}

		/// <summary>
		/// Gets the SID of the user which authenticated this session.
		/// </summary>
		public override Sid ClientSid
		{
			get
			{ return this.clientSid; }
		}

		/// <summary>
		/// Gets the name of the user which authenticated this session.
		/// </summary>
		public override string ClientUsername
		{
			get
			{ return this.normalizedUsername; }
		}

		/// <summary>
		/// Binds to an <see cref="IAdmObject"/> using the <see cref="AdsPath"/> specified.
		/// An attempt to bind to an object by a path that is not normalized/relative
		/// to this session's configuration, global catalog and so on, will result in an error.
		/// </summary>
		/// <param name="clientContext">Client context to bind the object within.</param>
		/// <param name="pipelined">A value indicating whether to create a pipelined object.</param>
		/// <param name="propertiesToLoad">An array of properties to explicitly load or null to load all properties.</param>
		/// <returns>Bound object (pipelined or not).</returns>
		public override IAdmObject BindToObject(ClientContext clientContext, bool pipelined, string[] propertiesToLoad)
		{
			// The caller's context and property list only shape how the object is bound; the
			// target is always the logged-on user's path.
			return AdmObjectBinder.BindToObject(userPath, clientContext, pipelined, propertiesToLoad);
		}
	}
}
