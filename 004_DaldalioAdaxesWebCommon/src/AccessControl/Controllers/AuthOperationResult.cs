/*
 * Holds the token and security identifier produced by a successful sign-in; Token returns the
 * stored string typed as object.
 */
using Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
	public class AuthOperationResult
	{
		private string token;
		private Sid sid;

		public AuthOperationResult(string token, Sid sid)
		{
			this.token = token;
			this.sid = sid;
		}

		public object Token
		{
			get { return token; }
		}

		public Sid Sid
		{
			get { return sid; }
		}
	}
}
