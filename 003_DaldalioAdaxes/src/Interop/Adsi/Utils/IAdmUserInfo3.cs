using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Utils
{
    /// <summary>
    /// Adds whether the user administers the service.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmUserInfo3 : IAdmUserInfo2
    {
        bool IsServiceAdministrator { get; }

        void PingIAdmUserInfo3();
    }
}
