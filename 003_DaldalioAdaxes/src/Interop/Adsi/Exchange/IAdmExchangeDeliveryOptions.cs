using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an automation object that contains Exchange delivery option parameters.
    /// </summary>
    [ComVisible(true),
    Guid("D80CDFD6-4233-4E1D-9B02-FF695EC4AEA9"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeDeliveryOptions : IAdmExchangeParametersContainer
    {
        /// <summary>
        /// Indicates DeliverToMailboxAndForward mailbox setting.
        /// </summary>
        bool DeliverToMailboxAndForward
        { get; set; }
        /// <summary>
        /// Indicates whether the DeliverToMailboxAndForward mailbox setting is modified and should be written when the object is saved using IAdmObject.Save.
        /// </summary>
        bool DeliverToMailboxAndForwardModificationEnabled
        { get; set; }

        /// <summary>
        /// Object that was specified for the ForwardingAddress mailbox setting.
        /// </summary>
        Daldalio.Adaxes.Interop.Adsi.IAdmObjectReference ForwardingAddress
        { get; set; }
        /// <summary>
        /// Indicates whether the ForwardingAddress mailbox setting is modified and should be written when the object is saved using IAdmObject.Save.
        /// </summary>
        bool ForwardingAddressModificationEnabled
        { get; set; }

        /// <summary>
        /// Maximum number of recipients allowed.
        /// </summary>
        int RecipientLimits
        { get; set; }
        /// <summary>
        /// Indicates whether the RecipientLimits setting is modified and should be written when the object is saved using IAdmObject.Save.
        /// </summary>
        bool RecipientLimitsModificationEnabled
        { get; set; }
    }
}
