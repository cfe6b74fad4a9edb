using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Message format settings of a mailbox protocol (POP3, IMAP4) on older Exchange versions.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxProtocolFeatureLegacyParameters
    {
        string DefaultCharacterSet { get; set; }

        ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM MessageEncoding { get; set; }

        bool UseRichTextFormat { get; set; }
    }
}
