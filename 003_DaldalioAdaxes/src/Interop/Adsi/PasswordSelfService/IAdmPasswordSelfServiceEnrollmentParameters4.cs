/*
 * Read-only enrollment parameters built as a chain of versions, each adding settings to the one
 * before; this level adds verification by an authenticator application.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    /// <summary>
    /// Adds verification by an authenticator application (TOTP).
    /// </summary>
    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPasswordSelfServiceEnrollmentParameters4 : IAdmPasswordSelfServiceEnrollmentParameters3
    {
        bool TotpVerificationEnabled { get; }
        ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication { get; }
        /// <summary>
        /// Lets a caller probe that the object serves this fourth version.
        /// </summary>
        void PingIAdmPasswordSelfServiceEnrollmentParameters4();
    }
}
