/*
 * Creates, looks up and releases password reset managers keyed by a cookie string. CreateManager
 * returns the manager and hands out the cookie through an out parameter; GetManager and
 * ReleaseManager later take that same cookie.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Pss
{
	public interface ISelfPasswordResetManagerFactory
	{
		ISelfPasswordResetManager CreateManager(string userName, UsernameParameters usernameParams, string userHostAddress, out string cookie);
		ISelfPasswordResetManager GetManager(string cookie);
		void ReleaseManager(string cookie);
	}
}
