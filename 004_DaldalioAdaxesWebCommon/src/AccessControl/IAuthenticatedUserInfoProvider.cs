/*
 * Supplies the signed-in user's account info and a wrapper around that user's directory object.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl
{
	using Core;
	using Directory;
	using Interop.Adsi;

	public interface IAuthenticatedUserInfoProvider
	{
		AuthenticatedUserAccountInfo GetAuthUserInfo();
		IAdmUserWrapper GetAuthUser();
	}
}
