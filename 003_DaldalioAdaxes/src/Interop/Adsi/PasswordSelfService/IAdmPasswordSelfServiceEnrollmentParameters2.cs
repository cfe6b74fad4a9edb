using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    /// <summary>
    /// Adds verification by e-mail.
    /// </summary>
    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPasswordSelfServiceEnrollmentParameters2 : IAdmPasswordSelfServiceEnrollmentParameters
    {
        bool EmailVerificationEnabled { get; }
        /// <summary>
        /// A template with value references that gives the address the code is sent to.
        /// </summary>
        string EmailVerificationAddress { get; }
        bool EmailVerificationEmptyAddressBypassed { get; }
    }
}
