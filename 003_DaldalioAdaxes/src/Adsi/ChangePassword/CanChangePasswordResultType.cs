using Daldalio.Adaxes.Interop;

namespace Daldalio.Adaxes.Adsi.ChangePassword
{
    /// <summary>
    /// Reason of why the password cannot be changed
    /// </summary>
    public enum CanChangePasswordResultType : int
    {
        /// <summary>
        /// Implicit values run from 0 to 3, so Allowed is zero and therefore the default.
        /// </summary>
        Allowed,
        DisabledInAccountOptions,
        MinAgeViolation,
        AccountLocked,
    }
}
