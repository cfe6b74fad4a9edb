/*
 * Holds the authentication scheme name "AdmAuth" as a compile-time constant.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl.Http
{
	public static class AdmAuthDefaults
	{
		public const string AuthenticationScheme = "AdmAuth";
	}
}
