/*
 * Turns TOTP sign-in on or off and selects the enrollment application through
 * ADM_TOTPENROLLMENTAPPLICATION_ENUM. Version 3 of the auto-logon settings exposes one of these
 * objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Web interface sign-in TOTP settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("2C31A600-2BA4-5E27-A752-FFB92A999FA6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInTotpSettings
    {
        bool Enabled { get; set; }

        ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication { get; set; }
    }
}
