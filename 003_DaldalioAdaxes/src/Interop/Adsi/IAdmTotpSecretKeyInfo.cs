using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// The secret key of a time-based one-time password enrollment and what an authenticator app needs to add it.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmTotpSecretKeyInfo
    {
        string SecretKey { get; }

        string Username { get; }

        string BarcodeUrl { get; }
    }
}
