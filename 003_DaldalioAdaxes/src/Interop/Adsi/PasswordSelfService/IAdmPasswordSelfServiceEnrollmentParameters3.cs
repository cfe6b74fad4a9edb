using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PasswordSelfService
{
    /// <summary>
    /// Adds whether users may unlock their accounts.
    /// </summary>
    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmPasswordSelfServiceEnrollmentParameters3 : IAdmPasswordSelfServiceEnrollmentParameters2
    {
        bool UnlockAccountEnabled { get; }
    }
}
