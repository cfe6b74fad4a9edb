/*
 * Session for an account outside the managed domains. It keeps only the name and the SID, and
 * binding to the user's directory object always fails.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using ADM_MANAGEDDOMAINSTATUS_ENUM = Daldalio.Adaxes.Interop.Adsi.PersistentObjects.ADM_MANAGEDDOMAINSTATUS_ENUM;

namespace Daldalio.Adaxes.Remoting
{
	internal class UnmanagedDomainAccountLogonSession : ClientLogonSession
	{
		public override Sid ClientSid => clientSid;

		public override string ClientUsername => clientUsername;

		private readonly Sid clientSid;
		private readonly string clientUsername;

		public UnmanagedDomainAccountLogonSession(
			string clientUsername,
			Sid clientSid,
			ADS_AUTHENTICATION_ENUM authOptions) : base(authOptions)
		{
			this.clientUsername = clientUsername;
			this.clientSid = clientSid;
		}

		public override IAdmObject BindToObject(
			ClientContext clientContext, bool pipelined, string[] propertiesToLoad)
		{
			string domainName;
			try
			{
				// The domain is parsed from clientUsername, and is null when the name can't be
				// parsed. Either way an unregistered-domain exception follows.
				domainName = new PrincipalCracker(clientUsername).Domain;
			}
			catch (System.FormatException)
			{
				domainName = null;
			}

			throw new InvalidDomainException(domainName, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
		}
	}
}
