using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Logging
{
    /// <summary>
    /// A Microsoft SQL Server database the service log is kept in.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmServiceLogMSSqlServerDatabaseInfo
    {
        string Server { get; }

        string DatabaseName { get; }

        IAdmServiceLogMSSqlServerDatabaseInfo[] GetReplicationPartners();
    }
}
