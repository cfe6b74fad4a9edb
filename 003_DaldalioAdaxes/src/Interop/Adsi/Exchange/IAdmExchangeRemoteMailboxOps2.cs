using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Adds a form of disabling a remote mailbox that also takes the archive into account.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeRemoteMailboxOps2 : IAdmExchangeRemoteMailboxOps
    {
        /// <summary>
        /// Disables the remote mailbox; archiveArg says whether the operation concerns the archive.
        /// </summary>
        void DisableRemoteMailboxEx(bool archiveArg);

        void PingIAdmExchangeRemoteMailboxOps2();
    }
}
