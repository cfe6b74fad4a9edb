using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Delivery restrictions. The accept and reject lists are modification collections, each gated
    /// by its own ModificationEnabled flag, so a change is blocked when its flag is false.
    /// </summary>
    [ComVisible(true)]
    [Guid("BEA0766A-8166-4ADD-937C-81794ADFBB4E")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMessageDeliveryRestrictions
        : IAdmExchangeParametersContainer
    {
        /// <summary>
        /// User or group from which AD object accepts messages.
        /// </summary>
        IAdmObjectReferenceModificationCollection AcceptMessagesOnlyFrom { get; set; }


        /// <summary>
        /// Identifies whether modification for AcceptMessagesOnlyFrom property is enabled.
        /// </summary>
        bool AcceptMessagesOnlyFromModificationEnabled { get; set; }
        

        /// <summary>
        /// User or group from which AD object cannot accept messages.
        /// </summary>
        IAdmObjectReferenceModificationCollection RejectMessagesFrom { get; set; }


        /// <summary>
        /// Identifies whether modification for RejectMessagesFrom property is enabled.
        /// </summary>
        bool RejectMessagesFromModificationEnabled { get; set; }


        /// <summary>
        /// Authentication for senders outside of the organization.
        /// </summary>
        bool RequireSenderAuthentication { get; set; }


        /// <summary>
        /// Identifies whether modification for RequireSenderAuthentication property is enabled.
        /// </summary>
        bool RequireSenderAuthenticationModificationEnabled { get; set; }
    }
}
