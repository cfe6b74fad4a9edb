using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an automation object that contains Exchange parameters of the EnableUMMailbox action.
    /// </summary>
    [ComVisible(true),
    Guid("25976633-4288-4C78-8C03-FAF4BD8B01E6"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeEnableUMMailboxParams
    {
        /// <summary>
        /// A UM access policy object specified for the Policy parameter. The object could be specified as a IADsPathname object, distinguished name or GUID, RID if necessary.
        /// </summary>
        Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference Policy
        { get; set; }

        /// <summary>
        /// Mailbox Pin value.
        /// </summary>
        string Pin
        { get; set; }

        /// <summary>
        /// Indicates whether the mailbox Pin is expired or not.
        /// </summary>
        bool PinExpired
        { get; set; }

        /// <summary>
        /// Extension generation is: enabled (true) or disabled (false)
        /// </summary>
        bool ExtensionAutoGenerationEnabled
        { get; set; }

        /// <summary>
        /// Mailbox extension value.
        /// </summary>
        string Extension
        { get; set; }

        /// <summary>
        /// Exchange mailbox SIP resource identifier.
        /// </summary>
        string SipResourceIdentifier
        { get; set; }

        /// <summary>
        /// Exchange mailbox E.164 address.
        /// </summary>
        string E164Address
        { get; set; }

        /// <summary>
        /// This returns a separate params object, so the copy can be changed without touching this
        /// one.
        /// </summary>
        IAdmExchangeEnableUMMailboxParams Clone();

        /// <summary>
        /// Auto-generates default extension if empty string is returned.
        /// </summary>
        string GenerateDefaultExtension(IAdmTop admObjectArg, int extensionLengthArg);
    }
}
