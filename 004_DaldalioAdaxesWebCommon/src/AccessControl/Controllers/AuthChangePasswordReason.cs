/*
 * Reasons a password change is requested during authentication; 0 means unspecified.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    public enum AuthChangePasswordReason
    {
        Unspecified = 0,
        PasswordExpired = 1,
        PasswordMustBeChanged = 2
    }
}
