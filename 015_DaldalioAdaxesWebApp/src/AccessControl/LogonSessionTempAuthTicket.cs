using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Common.AccessControl.Controllers;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
	/// <summary>
	/// Represents temporary authentication ticket which includes LogonSession as parameter.
	/// </summary>
	public class LogonSessionTempAuthTicket : TempAuthTicket
	{
		/// <summary>
		/// The logon session is held rather than credentials, so redeeming the ticket starts a
		/// session without a password.
		/// </summary>
		private IAdmLogonSession logonSession;

		/// <summary>
		/// Creates <see cref="LogonSessionTempAuthTicket"/> instance with <see cref="IAdmLogonSession"/> LogonSession.
		/// </summary>
		/// <param name="logonSession">LogonSession object</param>
		public LogonSessionTempAuthTicket(IAdmLogonSession logonSession)
		{
			// Rejected early so a ticket can never be issued without a session to sign in from.
			if (logonSession == null)
			{
				throw new ArgumentNullException("logonSession");
			}

			this.logonSession = logonSession;
		}

		/// <summary>
		/// Signins in with a LogonSession.
		/// </summary>
		/// <param name="context">The context with the environment.</param>
		/// <returns>The result of the operation.</returns>
		public override Task<AuthOperationResult> CreateAuthSession(TempAuthTicketContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Uses the SignInAsync overload for a logon session, with the signature key taken from
			// the context.
			return context.AuthenticationUtils.SignInAsync(logonSession, context.SignatureKey);
		}
	}
}
