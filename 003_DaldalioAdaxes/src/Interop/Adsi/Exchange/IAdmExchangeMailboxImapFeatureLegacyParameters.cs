using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// IMAP4 settings of a mailbox on older Exchange versions.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxImapFeatureLegacyParameters : IAdmExchangeMailboxProtocolFeatureLegacyParameters
    {
        bool EnableFastMessageRetrieval { get; set; }

        bool IncludePublicFoldersOnFolderListRequest { get; set; }
    }
}
