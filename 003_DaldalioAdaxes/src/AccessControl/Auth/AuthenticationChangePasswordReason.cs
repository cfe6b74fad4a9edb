/*
 * Lists the two reasons a password change can be required: forced change or expiry.
 */
namespace Daldalio.Adaxes.AccessControl.Auth
{
    public enum AuthenticationChangePasswordReason
    {
        MustBeChanged = 0,
        Expired = 1,
    }
}
