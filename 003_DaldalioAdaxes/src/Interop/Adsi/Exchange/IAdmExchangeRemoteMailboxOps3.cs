using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Adds enabling a remote mailbox with an alias and a shared mailbox type.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeRemoteMailboxOps3 : IAdmExchangeRemoteMailboxOps2
    {
        void EnableRemoteMailboxEx2(
            string remoteRoutingAddressArg,
            string aliasArg,
            bool equipmentArg,
            bool roomArg,
            bool sharedArg,
            bool archiveArg,
            string archiveNameArg,
            string primarySmtpAddressArg);

        void PingIAdmExchangeRemoteMailboxOps3();
    }
}
