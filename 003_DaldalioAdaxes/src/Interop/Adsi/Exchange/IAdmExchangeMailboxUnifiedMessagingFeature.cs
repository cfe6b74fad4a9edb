using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents mailbox UM feature.
    /// </summary>
    [ComVisible(true)]
    [Guid("3D5ACF2D-0EF2-476C-ABDB-15E1908A00D5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxUnifiedMessagingFeature
        : IAdmExchangeMailboxFeature
    {
        /// <summary>
        /// Indicates UM Mailbox Policy lockout status.
        /// </summary>
        ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM LockedOut { get; }


        /// <summary>
        /// The name of the UM Dial Plan containing the UM Mailbox Policy (read-only).
        /// </summary>
        string DialPlan { get; }


        /// <summary>
        /// The SIP resource identifier (SIP URI name).
        /// </summary>
        string SipResourceIdentifier { get; }


        /// <summary>
        /// Telephone Number.
        /// </summary>
        string E164Address { get; }


        /// <summary>
        /// Extension number.
        /// </summary>
        string ExtensionNumber { get; }


        /// <summary>
        /// Whether the PIN reset is enabled.
        /// </summary>
        bool PinResetEnabled { get; set; }


        /// <summary>
        /// Parameters for PIN reset.
        /// </summary>
        IAdmExchangeUMResetPinParams PinResetParameters { get; set; }


        /// <summary>
        /// UM Mailbox Policy.
        /// </summary>
        IAdmObjectReference Policy { get; set; }


        /// <summary>
        /// Whether modification to <see cref="Policy"/> property is enabled.
        /// </summary>
        bool PolicyModificationEnabled { get; set; }


        /// <summary>
        /// Operator number.
        /// </summary>
        string OperatorNumber { get; set; }


        /// <summary>
        /// Whether modification to <see cref="OperatorNumber"/> property is enabled.
        /// </summary>
        bool OperatorNumberModificationEnabled { get; set; }


        /// <summary>
        /// Extensions.
        /// </summary>
        IAdmExchangeUMProxyAddressModificationCollection Extensions { get; set; }


        /// <summary>
        /// Whether modification to <see cref="Extensions"/> property is enabled.
        /// </summary>
        bool ExtensionsModificationEnabled { get; set; }


        /// <summary>
        /// Whether automatic speech recognition is enabled.
        /// </summary>
        bool AutomaticSpeechRecognitionEnabled { get; set; }


        /// <summary>
        /// Whether modification to <see cref="AutomaticSpeechRecognitionEnabled"/> property is enabled.
        /// </summary>
        bool AutomaticSpeechRecognitionEnabledModificationEnabled { get; set; }


        /// <summary>
        /// A flag indicating whether unauthenticated callers can be 
        ///  transferred from Unified Messaging to non-UM users.
        /// </summary>
        ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM AllowUMCallsFromNonUsersFlag { get; set; }


        /// <summary>
        /// Whether modification to <see cref="AllowUMCallsFromNonUsersFlag"/> property is enabled.
        /// </summary>
        bool AllowUMCallsFromNonUsersFlagModificationEnabled { get; set; }


        /// <summary>
        /// Whether the fax reception is enabled.
        /// </summary>
        bool FaxEnabled { get; set; }


        /// <summary>
        /// Whether modification to <see cref="FaxEnabled"/> property is enabled.
        /// </summary>
        bool FaxEnabledModificationEnabled { get; set; }


        /// <summary>
        /// Whether anonymous callers can leave messages.
        /// </summary>
        bool AnonymousCallersCanLeaveMessages { get; set; }


        /// <summary>
        /// Whether modification to <see cref="AnonymousCallersCanLeaveMessages"/> property is enabled.
        /// </summary>
        bool AnonymousCallersCanLeaveMessagesModificationEnabled { get; set; }


        /// <summary>
        /// Whether the call answering rules are enabled.
        /// </summary>
        bool CallAnsweringRulesEnabled { get; set; }


        /// <summary>
        /// Whether modification to <see cref="CallAnsweringRulesEnabled"/> property is enabled.
        /// </summary>
        bool CallAnsweringRulesEnabledModificationEnabled { get; set; }
    }
}
