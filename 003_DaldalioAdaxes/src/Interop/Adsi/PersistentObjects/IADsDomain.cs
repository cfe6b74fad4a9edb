/*
 * Declares the dual COM interface for domain-wide account policy. It has a read-only workgroup
 * flag and read/write integer settings for password length, age, history and attributes, and for
 * lockout and unlock intervals.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
    [ComImport]
    [Guid("00E4C220-FD16-11CE-ABC4-02608C9E7553")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IADsDomain : IADs
    {
        #region Public Properties

        bool IsWorkgroup { get; }

        int MinPasswordLength { get; set; }

        int MinPasswordAge    { get; set; }

        int MaxPasswordAge    { get; set; }

        int MaxBadPasswordsAllowed { get; set; }

        int PasswordHistoryLength { get; set; }

        int PasswordAttributes { get; set; }

        int AutoUnlockInterval { get; set; }

        int LockoutObservationInterval { get; set; }

        #endregion
    }
}
