using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Resets the multi-factor authentication of a user.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmResetMfa
    {
        /// <summary>
        /// Resets the user's enrollment in the given authenticator applications and, when asked, the user's
        /// Microsoft 365 multi-factor authentication.
        /// </summary>
        /// <param name="adaxesTotpAppsArg">The authenticator applications to reset; null resets none of them.</param>
        /// <param name="resetM365Arg"><c>true</c> to reset the Microsoft 365 multi-factor authentication too.</param>
        void ResetMfa(ADM_TOTPENROLLMENTAPPLICATION_ENUM[] adaxesTotpAppsArg, bool resetM365Arg);
    }
}
