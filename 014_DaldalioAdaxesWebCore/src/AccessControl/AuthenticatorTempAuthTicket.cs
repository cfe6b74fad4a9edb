/*
 * A temporary auth ticket that creates a session by signing in through the authenticator it was
 * built with. CreateAuthSession requires a context and passes on its signature key and prototype
 * ticket id.
 */
using Daldalio.Adaxes.AccessControl.Auth;
using System;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public class AuthenticatorTempAuthTicket : TempAuthTicket
	{
		private readonly IAuthenticator authenticator;

		public AuthenticatorTempAuthTicket(IAuthenticator authenticator)
		{
			if (authenticator == null)
			{
				throw new ArgumentNullException("authenticator");
			}
			this.authenticator = authenticator;
		}

		public override AuthTicketInfo CreateAuthSession(TempAuthTicketContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			return context.AuthenticationUtils.SignIn(authenticator, context.SignatureKey, context.PrototypeTicketId);
		}
	}
}
