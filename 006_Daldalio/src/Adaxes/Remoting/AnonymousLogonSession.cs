/*
 * Logon session for anonymous callers. It reports the well-known anonymous SID and account name,
 * and any attempt to bind an object fails with a COM exception.
 */
using System.Security.Principal;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using AdmAdsiInterop = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.Remoting
{
	/// <summary>
	/// Class used when logon session is anonymous.
	/// </summary>
	internal class AnonymousLogonSession : ClientLogonSession
	{
		public AnonymousLogonSession(AdmAdsiInterop.ADS_AUTHENTICATION_ENUM authOptions)
			: base (authOptions)
		{
		}

        public override Sid ClientSid => new Sid(WellKnownSidType.AnonymousSid, null);

        public override string ClientUsername => "NT AUTHORITY\\ANONYMOUS LOGON";

        /// <summary>
        /// The arguments are ignored, and every bind throws.
        /// </summary>
        public override IAdmObject BindToObject(ClientContext clientContext, bool pipelined, string[] propertiesToLoad)
		{
			// ERROR_DS_NO_SUCH_OBJECT
			throw new ComExceptionBuilder(ComHresult.FromWin32(8240), null).CreateException();
		}
	}
}
