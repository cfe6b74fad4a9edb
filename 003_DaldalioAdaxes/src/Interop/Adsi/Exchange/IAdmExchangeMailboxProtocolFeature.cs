using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Protocol feature settings. Each settable value has a paired ModificationEnabled flag.
    /// </summary>
    [ComVisible(true)]
    [Guid("72E5698E-2341-44F5-BBC9-61C000EA564C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxProtocolFeature
        : IAdmExchangeMailboxFeature
    {
        /// <summary>
        /// UseDefaultProtocols.
        /// </summary>
        bool UseProtocolDefault { get; set; }


        /// <summary>
        /// Whether changing UseProtocolDefault is allowed.
        /// </summary>
        bool UseProtocolDefaultModificationEnabled { get; set; }
        
        /// <summary>
        /// Gets or sets format for downloading messages to POP3 and IMAP4 clients.
        /// </summary>
        ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM MessagesRetrievalMimeFormat { get; set; }


        /// <summary>
        /// Whether changing MessagesRetrievalMimeFormat is allowed.
        /// </summary>
        bool MessagesRetrievalMimeFormatModificationEnabled { get; set; }


        

        /// <summary>
        /// Legacy paramereg
        /// </summary>
        IAdmExchangeMailboxProtocolFeatureLegacyParameters LegacyParameters { get; set; }


        /// <summary>
        /// Whether changing LegacyParameters is allowed.
        /// </summary>
        bool LegacyParametersModificationEnabled { get; set; }      
    }
}
