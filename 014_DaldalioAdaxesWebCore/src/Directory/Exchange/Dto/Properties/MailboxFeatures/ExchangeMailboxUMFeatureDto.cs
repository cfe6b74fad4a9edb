using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>Stores Exchange Mailbox UM feature parameters.</summary>
    public class ExchangeMailboxUMFeatureDto : ExchangeMailboxPolicyFeatureDto
    {
        /// <summary>Gets a value indicating whether the Mailbox Enabled for the UM feature is locked out.</summary>
        public ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM LockedOut { get; set; }

        /// <summary>Gets or sets the dial plan this object is associated with.</summary>
        public string DialPlan { get; set; }

        /// <summary>Gets the Session Initiation Protocol (SIP) resource identifier for the user.</summary>
        public string SipResourceId { get; set; }

        /// <summary>Gets the phone number that is e-164 capable.</summary>
        public string E164Address { get; set; }

        /// <summary>Gets the extension number for the user.</summary>
        public string ExtensionNumber { get; set; }

        /// <summary>Gets a value indicating whether PIN reset duration is enabled for this user's PIN.</summary>
        public bool PinResetEnabled { get; set; }

        /// <summary>
        /// Gets the Exchange Mailbox UM feature PIN reset duration parameters.
        /// </summary>
        public ExchangeUMResetPinParamsDto PinResetParameters { get; set; }

        /// <summary>
        /// Gets or sets the number of the switchboard operator for UM-enabled user.
        /// </summary>
        public string OperatorNumber { get; set; }

        /// <summary>Gets or sets the structured gateway proxy address list.</summary>
        public ExchangeProxyAddressUMDto[] Extensions { get; set; }

        /// <summary>Gets or sets the Automatic Speech Recognition property.</summary>
        public bool? AutoSpeechRecognition { get; set; }

        /// <summary>Gets or sets the Allow Calls from Outside Callers property.</summary>
        public bool? CallsFromNonUsers { get; set; }

        /// <summary>Gets or sets the Fax Enabled property.</summary>
        public bool? Fax { get; set; }

        /// <summary>Gets or sets the Anonymous Callers Can Leave Messages property.</summary>
        public bool? AnonymousCanLeaveMessages { get; set; }

        /// <summary>Gets or sets the Call Answering Rules enabled property.</summary>
        public bool? CallAnsweringRules { get; set; }

        /// <summary>Gets the Exchange Mailbox UM feature enable parameters.</summary>
        public ExchangeMailboxUMFeatureEnableParametersDto EnableParameters { get; set; }
    }
}
