using Newtonsoft.Json;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for the properties of the Exchange 'UM' feature.
	/// </summary>
	public class ExchangeMailboxUMFeature : ExchangeMailboxFeature
	{
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING; }
		}


		/// <summary>
		/// LockedOut through ExtensionNumber have no change flags, so they are reported but not
		/// applied as edits.
		/// </summary>
		private ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM lockedOut;

		/// <summary>
		/// Gets or sets Unified Messaging PIN lockout state for the mailbox.
		/// </summary>
		public ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM LockedOut
		{
			get { return lockedOut; }
			set { lockedOut = value; }
		}

		private string dialPlan;

		/// <summary>
		/// Gets or sets the dial plan that's associated with the Unified Messaging-enabled mailbox.
		/// </summary>
		public string DialPlan
		{
			get { return dialPlan; }
			set { dialPlan = value; }
		}

		private string sipResourceIdentifier;

		/// <summary>
		/// Gets or sets SIP URI associated with the Unified Messaging enabled mailbox or contact.
		/// </summary>
		public string SipResourceIdentifier
		{
			get { return sipResourceIdentifier; }
			set { sipResourceIdentifier = value; }
		}

		private string e164Address;

		/// <summary>
		/// Gets or sets the E.164 telephone phone number for the mailbox.
		/// </summary>
		public string E164Address
		{
			get { return e164Address; }
			set { e164Address = value; }
		}

		private string extensionNumber;

		/// <summary>
		/// Gets or sets a default extension for the mailbox.
		/// </summary>
		public string ExtensionNumber
		{
			get { return extensionNumber; }
			set { extensionNumber = value; }
		}


		/// <summary>
		/// Not a tracked change. It is a request to reset the PIN, with PinResetParameters giving
		/// the details.
		/// </summary>
		private bool pinResetEnabled;

		/// <summary>
		/// Gets or sets the flag specifying whether the PIN reset should be performed.
		/// </summary>
		public bool PinResetEnabled
		{
			get { return pinResetEnabled; }
			set { pinResetEnabled = value; }
		}

		private ExchangeUMResetPinParams pinResetParameters;

		/// <summary>
		/// Gets or sets the Unified Messaging mailbox PIN reset parameters associated with the feature.
		/// </summary>
		public ExchangeUMResetPinParams PinResetParameters
		{
			get { return pinResetParameters; }
			set { pinResetParameters = value; }
		}


		private ExchangeConfigurationObjectIdentifier policy;

		/// <summary>
		/// Gets or sets feature policy.
		/// </summary>
		public ExchangeConfigurationObjectIdentifier Policy
		{
			get { return policy; }
			set
			{
				policy = value;
				policyModificationEnabled = true;
			}
		}

		private bool policyModificationEnabled;

		[JsonIgnore]
		public bool PolicyModificationEnabled
		{
			get { return policyModificationEnabled; }
		}

		
		private string operatorNumber;

		/// <summary>
		/// Gets or sets the number that can be called by callers with no ongoing call for operator assistance.
		/// </summary>
		public string OperatorNumber
		{
			get { return operatorNumber; }
			set
			{
				operatorNumber = value;
				operatorNumberModificationEnabled = true;
			}
		}

		private bool operatorNumberModificationEnabled;

		[JsonIgnore]
		public bool OperatorNumberModificationEnabled
		{
			get { return operatorNumberModificationEnabled; }
		}
		
		/// <summary>
		/// Replacing the array raises the flag. Changing elements of the existing array in place
		/// does not.
		/// </summary>
		private ExchangeUMProxyAddress[] extensions;

		/// <summary>
		/// Gets or sets a list of additional extension numbers that are assigned to the Unified Messaging mailbox.
		/// </summary>
		public ExchangeUMProxyAddress[] Extensions
		{
			get { return extensions; }
			set
			{
				extensions = value;
				extensionsModificationEnabled = true;
			}
		}

		private bool extensionsModificationEnabled;

		[JsonIgnore]
		public bool ExtensionsModificationEnabled
		{
			get { return extensionsModificationEnabled; }
		}

		private bool automaticSpeechRecognitionEnabled;

		private bool automaticSpeechRecognitionEnabledModificationEnabled;

		/// <summary>
		/// Gets or sets a flag specifying that automatic speech recognition (ASR) is enabled for the mailbox.
		/// </summary>
		public bool AutomaticSpeechRecognitionEnabled
		{
			get { return automaticSpeechRecognitionEnabled; }
			set
			{
				automaticSpeechRecognitionEnabled = value;
				automaticSpeechRecognitionEnabledModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool AutomaticSpeechRecognitionEnabledModificationEnabled
		{
			get { return automaticSpeechRecognitionEnabledModificationEnabled; }
		}
		
		/// <summary>
		/// The backing field spells "Um" while the flag spells "UM". Both belong to
		/// AllowUMCallsFromNonUsersFlag.
		/// </summary>
		private ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM allowUmCallsFromNonUsersFlag;

		private bool allowUMCallsFromNonUsersFlagModificationEnabled;

		/// <summary>
		/// Gets or sets a value that specifies the settings that allow or deny (or revoke) incoming call access to
		/// non-Unified Messaging recipient objects.
		/// </summary>
		public ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM AllowUMCallsFromNonUsersFlag
		{
			get { return allowUmCallsFromNonUsersFlag; }
			set
			{
				allowUmCallsFromNonUsersFlag = value;
				allowUMCallsFromNonUsersFlagModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool AllowUMCallsFromNonUsersFlagModificationEnabled
		{
			get { return allowUMCallsFromNonUsersFlagModificationEnabled; }
		}
		
		private bool faxEnabled;

		private bool faxEnabledModificationEnabled;

		/// <summary>
		/// Gets or sets a value specifying that the fax integration with Unified Messaging is enabled.
		/// </summary>
		public bool FaxEnabled
		{
			get { return faxEnabled; }
			set
			{
				faxEnabled = value;
				faxEnabledModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool FaxEnabledModificationEnabled
		{
			get { return faxEnabledModificationEnabled; }
		}

		private bool anonymousCallersCanLeaveMessages;

		private bool anonymousCallersCanLeaveMessagesModificationEnabled;

		/// <summary>
		/// Gets or sets a value that specifies if the callers can leave messages for the mailbox.
		/// </summary>
		public bool AnonymousCallersCanLeaveMessages
		{
			get { return anonymousCallersCanLeaveMessages; }
			set
			{
				anonymousCallersCanLeaveMessages = value;
				anonymousCallersCanLeaveMessagesModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool AnonymousCallersCanLeaveMessagesModificationEnabled
		{
			get { return anonymousCallersCanLeaveMessagesModificationEnabled; }
		}

		private bool callAnsweringRulesEnabled;

		private bool callAnsweringRulesEnabledModificationEnabled;

		/// <summary>
		/// Gets or sets a flag specifying that call answering rules are enabled for the mailbox.
		/// </summary>
		public bool CallAnsweringRulesEnabled
		{
			get { return callAnsweringRulesEnabled; }
			set
			{
				callAnsweringRulesEnabled = value;
				callAnsweringRulesEnabledModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool CallAnsweringRulesEnabledModificationEnabled
		{
			get { return callAnsweringRulesEnabledModificationEnabled; }
		}


		private ExchangeMailboxUMFeatureEnableParameters featureEnableParameters;

		/// <summary>
		/// Gets or sets parameters for voice mail feature enabling.
		/// </summary>
		/// <value>
		/// An <see cref="ExchangeMailboxUMFeatureEnableParameters"/> value, specifying the voice mail feature enable
		/// parameters.
		/// </value>
		public ExchangeMailboxUMFeatureEnableParameters FeatureEnableParameters
		{
			get { return featureEnableParameters; }
			set { featureEnableParameters = value; }
		}
	}

	/// <summary>
	/// Represents a container for parameters to be applied to the Exchange 'UM' feature after enabling.
	/// </summary>
	public class ExchangeMailboxUMFeatureEnableParameters
	{
		/// <summary>
		/// Gets or sets the Exchange mailbox Unified Messaging policy.
		/// </summary>
		public ExchangeConfigurationObjectIdentifier Policy
		{
			get { return policy; }
			set { policy = value; }
		}

		/// <summary>
		/// Gets or sets a value specifying it PIN should be generated automatically for the mailbox.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to generate PIN automatically upon the feature enable; otherwise, <see langword="false"/>.
		/// </value>
		public bool GeneratePinAutomatically
		{
			get { return generatePinAutomatically; }
			set { generatePinAutomatically = value; }
		}

		/// <summary>
		/// Gets or sets a PIN value.
		/// </summary>
		/// <remarks>
		/// The default value is <see langword="null"/>, which means no PIN is specified.
		/// </remarks>
		public string Pin
		{
			get { return pin; }
			set { pin = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether PIN is considered expired.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to PIN is considered to be expired; otherwise, <see langword="false"/>.
		/// </value>
		public bool PinExpired
		{
			get { return pinExpired; }
			set { pinExpired = value; }
		}

		/// <summary>
		/// Gets or sets a default extension for the mailbox.
		/// </summary>
		/// <remarks>
		/// The default value is <see langword="null"/>, which means no extension should be set by default.
		/// </remarks>
		public string Extension
		{
			get { return extension; }
			set { extension = value; }
		}

		/// <summary>
		/// Gets or sets SIP URI associated with the UM enabled mailbox or contact.
		/// </summary>
		/// <remarks>
		/// The default value is <see langword="null"/>, which means no SIP URI should be set by default.
		/// </remarks>
		public string SipResourceIdentifier
		{
			get { return sipResourceIdentifier; }
			set { sipResourceIdentifier = value; }
		}

		/// <summary>
		/// Gets or sets E.164 telephone phone number for the mailbox.
		/// </summary>
		/// <remarks>
		/// The default value is <see langword="null"/>, which means no E.164 telephone number should be set by default.
		/// </remarks>
		public string E164Address
		{
			get { return e164Address; }
			set { e164Address = value; }
		}


		private ExchangeConfigurationObjectIdentifier policy;

		/// <summary>
		/// When true, Pin is presumably not needed. The shown code does nothing to tie the two
		/// values together.
		/// </summary>
		private bool generatePinAutomatically;

		private string pin;

		private bool pinExpired;

		private string extension;

		private string sipResourceIdentifier;

		private string e164Address;
	}
}
