/*
 * Builds an authentication manager bound to a given IAdaxesService through its single Create call.
 */
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface ILegacyAuthenticationManagerFactory
	{
		IAuthenticationManager Create(IAdaxesService adaxesService);
	}
}
