using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an automation object that contains parameters for Exchange mail-enabled contacts.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailContactParameters : 
        IAdmExchangeMailParameters
    {
        /// <summary>
        /// The external e-mail address of the contact.
        /// </summary>
        IAdmExchangeProxyAddress ExternalEmailAddress { get; set; }


        /// <summary>
        /// Whether modification to <see cref="ExternalEmailAddress"/> property is enabled.
        /// </summary>
        bool ExternalEmailAddressModificationEnabled { get; set; }


        /// <summary>
        /// Whether messages to the contact are sent in MAPI rich text format.
        /// </summary>
        ADM_EXCHANGE_USEMAPIRICHTEXTFORMATTYPE_ENUM UseMapiRichTextFormat { get; set; }


        /// <summary>
        /// Whether modification to <see cref="UseMapiRichTextFormat"/> property is enabled.
        /// </summary>
        bool UseMapiRichTextFormatModificationEnabled { get; set; }
    }
}
