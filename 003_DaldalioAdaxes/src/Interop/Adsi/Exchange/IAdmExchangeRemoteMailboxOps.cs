/*
 * Declares COM-callable operations for a remote mailbox: checking whether one exists, enabling it
 * from a remote routing address (the Ex form adds alias, equipment and room flags, archive options
 * and a primary SMTP address), and disabling it, plus a ping that takes and returns nothing.
 */
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("F92FCA37-928D-4071-9E58-4C69174771EB")]
    public interface IAdmExchangeRemoteMailboxOps
    {
        bool HasRemoteMailbox();
        void EnableRemoteMailbox(string remoteRoutingAddressArg);
        void EnableRemoteMailboxEx(string remoteRoutingAddressArg, string aliasArg, bool equipmentArg, bool roomArg, bool archiveArg,
                                    string archiveNameArg, string primarySmtpAddressArg);
        void DisableRemoteMailbox();
        void PingIAdmExchangeRemoteMailboxOps();
    }
}
