/*
 * Reset password account options mode: All is 0, MustChangePassword is 1.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common
{
	public enum ResetPasswordAccountOptionsMode // WI_RESETPASSWORDACCOUNTOPTIONSMODE_ENUM
	{
		All = 0,
		MustChangePassword
	}
}
