using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// A logon session of a client of the service.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmLogonSession
    {
        string Username { get; }

        /// <summary>
        /// Sets the client's time zone unless one is set already; true when it was set.
        /// </summary>
        bool SetClientTimeZoneIfEmpty(TimeZoneInfo timeZone);

        bool IsExpired();
    }
}
