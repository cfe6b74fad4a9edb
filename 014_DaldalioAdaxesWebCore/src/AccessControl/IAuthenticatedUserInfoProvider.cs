/*
 * Exposes the signed-in user both as account info and as a directory user object.
 */
using Daldalio.Adaxes.Web.Core.Directory;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface IAuthenticatedUserInfoProvider
	{
		AuthenticatedUserAccountInfo GetAuthUserInfo();

		IDirectoryUser GetAuthUser();
	}
}
