/*
 * Session for an account in a managed domain, identified by a SID and a normalized name. One
 * constructor reads objectSid through the resolved username, from the sync source when
 * IsAzureADSyncedHiddenAccount reports true. The other constructor takes both values as given.
 * BindToObject binds by that SID.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Remoting
{
	internal class DomainAccountLogonSession : ClientLogonSession
	{
		public override Sid ClientSid => clientSid;
		public override string ClientUsername => normalizedUsername;

		private readonly Sid clientSid;
		private readonly string normalizedUsername;

		public DomainAccountLogonSession(
			Daldalio.Adaxes.AccessControl.Auth.ResolvedUsername username,
			ADS_AUTHENTICATION_ENUM authOptions)
			: base(authOptions)
		{
			normalizedUsername = username.NormalizedName;

			var usernameResult = username.IsAzureADSyncedHiddenAccount()
				? username.GetSyncSourceProperties(new[] {"objectSid"})
				: username.GetProperties(new[] {"objectSid"});
			// No result throws a not-found DirectoryComException. A result without objectSid
			// throws a property-not-in-cache exception instead.
			if (usernameResult == null)
			{
				throw new DirectoryComException(
					ExceptionHelper.FormatMessage(
						AccessControlStrings.ErrorAccountNotFoundTemplate, normalizedUsername),
						ComHresult.FromWin32(8240));
			}

			if (!usernameResult.ContainsProperty("objectSid"))
			{
				throw new PropertyNotInCacheExceptionBuilder("objectSid").CreateException();
			}

			// The value is cast to byte[] and parsed from offset 0.
			clientSid = new Sid((byte[])usernameResult.Properties["objectSid"].Value, 0);
		}

		public DomainAccountLogonSession(
			Sid clientSid,
			string normalizedUsername,
			ADS_AUTHENTICATION_ENUM authOptions)
			:base(authOptions)
		{
			this.clientSid = clientSid;
			this.normalizedUsername = normalizedUsername;
		}

		public override IAdmObject BindToObject(
			ClientContext clientContext, bool pipelined, string[] propertiesToLoad)
		{
			return AdmObjectBinder.BindToObject(
				clientSid, clientContext, pipelined, propertiesToLoad);
		}
	}
}
