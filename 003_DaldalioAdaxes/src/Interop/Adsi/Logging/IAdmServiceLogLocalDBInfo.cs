using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Logging
{
    /// <summary>
    /// The local database the service log is kept in.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmServiceLogLocalDBInfo
    {
        string LocalDatabasePath { get; }
    }
}
