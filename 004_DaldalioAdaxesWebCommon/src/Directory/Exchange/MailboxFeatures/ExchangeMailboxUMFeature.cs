using System;
using System.Linq;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures
{
	/// <summary>
	/// Represents Outlook Voice Access features of the user's Exchange 2007/2010/2013 mailbox.
	/// </summary>
	public class ExchangeMailboxUMFeature: ExchangeMailboxFeature {
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType {
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.exFeatureUM; }
		}

		/// <summary>
		/// Holds values used only when the feature is being turned on.
		/// </summary>
		private ExchangeMailboxUMFeatureEnableParameters featureEnableParameters;

		/// <summary>
		/// LockedOut, DialPlan, SipResourceIdentifier, E164Address, ExtensionNumber and
		/// PinResetEnabled have setters but no change flags, so nothing here marks them for saving.
		/// </summary>
		private ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM lockedOut;
		/// <summary>
		/// Wehether UM mailbox is locked out. This setting corresponds to mailbox UMPinExpired policy setting that Exchange shows as 
		/// a warning in properties of EMC UM User properties <i>Phone and Voice Features</i> page, PowerShell cmdlet <c>Get-UMMailbox</c> or it's counterpart
		/// Get-UMMailbox&lt;MailboxProperties&gt; Adaxes action set. <br/>
		/// Read-only.
		/// </summary>
		public ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM LockedOut {
			get { return lockedOut; }
			set { lockedOut = value; }
		}

		private string dialPlan;
		/// <summary>
		/// <para>UM dial plan to which mailbox belongs to. Read only in Exchange 2007.</para>
		/// <para>If <c>null</c>, Outlook Voice Access features wasn't enabled on this mailbox. In this case all other parameters are ignored (i.e. understands as <c>null</c>)</para>
		/// </summary>
		public string DialPlan {
			get { return dialPlan; }
			set { dialPlan = value; }
		}

		private string sipResourceIdentifier;
		/// <summary>
		/// Subscriber SIP URI. Read only. Automatically set by Exchange. 
		/// </summary>
		public string SipResourceIdentifier {
			get { return sipResourceIdentifier; }
			set { sipResourceIdentifier = value; }
		}

		private string e164Address;
		/// <summary>
		/// If media gateway is enabled, Exchange generates an E.164 address automatically.
		/// In Exchange 2007 user can enter his E.164 address only if media gateway is enabled.
		/// Exchange 2010/2013 analyze E-164 address regardless of media gateway state.
		/// </summary>
		public string E164Address {
			get { return e164Address; }
			set { e164Address = value; }
		}

		private string extensionNumber;
		/// <summary>
		/// Gets <see cref="System.String">string</see> value representing extension (telephone) number for this mailbox.
		/// There are some cases when this value may be different from value acquired through LocalPart property of SMTP proxy address.
		/// </summary>
		public string ExtensionNumber {
			get { return extensionNumber; }
			set { extensionNumber = value; }
		}

		private bool pinResetEnabled;

		/// <summary>
		/// <para>Gets/Sets whether user can be configured to receive email notification if he resetted his voicemail PIN.</para>
		/// <para>When retrieving Outlook Voice Access feature, this parameter is used to indicate whether it is possible to send email notification.
		/// However, this setting is stored in mailbox and can be modified there.</para>
		/// <para><c>Equivalent to PowerShell</c>: Property <c>PinResetEnabled</c> of <c>CmdletParameters</c> object of UM cmdlet <c>Set-UMMailbox</c>. Ignored by this cmdlet. 
		/// <c>Set-UMMailbox</c> does not allow it to be changed. </para>
		/// </summary>
		public bool PinResetEnabled {
			get { return pinResetEnabled; }
			set { pinResetEnabled = value; }
		}

		#region Parameters
		/// <summary>
		/// The PIN reset parameters carry no flag; the class itself never clears them after use.
		/// </summary>
		private ExchangeUMResetPinParams pinResetParameters;
		/// <summary>
		/// <para>Gets/Sets reset PIN parameters. This parameter is only meaningful when modifying Outlook Voice Feature and
		/// resetting user's PIN. When saving feature parameters, this setting will be ignored.</para>
		/// </summary>
		public ExchangeUMResetPinParams PinResetParameters {
			get { return pinResetParameters; }
			set { pinResetParameters = value; }
		}

		private ExchangeConfigurationObjectIdentifier policy;
		private bool policyModificationEnabled;

		/// <summary>
		/// <para>Gets/sets the UM mailbox policy for the mailbox.</para>
		/// <para>value is retrieved as the second element of <c>ConfigurationObjectPolicyOverride</c> property of <c>MSExchUMDt</c>
		/// WMI class of the dial plan mailbox belongs to. In Exchange 2007 the value can not be modified. In Exchange 2010 the
		/// value can be modified to any UM mailbox policy of the same dial plan. When other mailbox policy is chosen, <c>ConfigurationObjectPolicyOverride</c>
		/// gets set with chosen UM mailbox policy.</para>
		/// </summary>
		public ExchangeConfigurationObjectIdentifier Policy {
			get { return policy; }
			// The policy is stored and marked even if it belongs to another dial plan; this class
			// does no such check.
			set { 
				this.policy = value;
				this.policyModificationEnabled = true;
			}
		}

		[JsonIgnore]
		/// <summary>
		/// Indicates whether <see cref="Policy"/> modification is enabled. If <c>false</c>,
		/// <see cref="Policy"/> setting will not be saved.
		/// Initially is <c>false</c>.
		/// </summary>
		public bool PolicyModificationEnabled {
			get { return policyModificationEnabled; }
		}

		private string operatorNumber;
		private bool operatorNumberModificationEnabled;

		/// <summary>
		/// Dial plan operator number. An extension number that's dialed when the user presses <c>0</c>. An empty string is valid.
		/// Typically set by dial plan. 
		/// </summary>
		public string OperatorNumber {
			get { return operatorNumber; }
			// An empty string is stored and marked like any other value, so it is sent as a real
			// operator number rather than skipped.
			set {
				this.operatorNumber = value;
				this.operatorNumberModificationEnabled = true;
			}
		}

		/// <summary>
		/// <para>Specifies whether the value of the <see cref="OperatorNumber"> operator access extension number</see> has been modified.</para>
		/// <para>When value is <c>true</c>, <see cref="OperatorNumber"/> setting will be saved.
		/// When <c>false</c> - this setting will not be saved and operator number will fallback to its previous value.</para>
		/// </summary>
		[JsonIgnore]
		public bool OperatorNumberModificationEnabled {
			get { return operatorNumberModificationEnabled; }
		}

		/// <summary>
		/// The whole array is replaced and marked on assignment; changing an element in place does
		/// not set the flag.
		/// </summary>
		private ExchangeUMProxyAddress[] extensions;
		private bool extensionsModificationEnabled;

		/// <summary>
		/// Gets/sets additional mailbox extensions.
		/// </summary>
		public ExchangeUMProxyAddress[] Extensions {
			get { return this.extensions; }
			// Assigning null or an empty array marks the extensions as changed, so it can be sent
			// as clearing them.
			set { 
				this.extensions = value;
				this.extensionsModificationEnabled = true;
			}
		}

		/// <summary>
		/// Indicates whether the <see cref="Extensions">Additional mailbox extensions</see> setting has been modified.
		/// </summary>
		[JsonIgnore]
		public bool ExtensionsModificationEnabled {
			get { return extensionsModificationEnabled; }
		}

		private bool automaticSpeechRecognitionEnabled;
		private bool automaticSpeechRecognitionEnabledModificationEnabled;
		/// <summary>
		/// Automatic speech recognition.
		/// This setting corresponds to <see cref="ADM_EXCHANGE_UMOPTIONSFLAG_ENUM.exOptionsUmEnabledAsr"/>
		/// flag of UMOptions of Exchange UM mailbox extension.
		/// Value is only present if extension is enabled.
		/// </summary>
		public bool AutomaticSpeechRecognitionEnabled {
			get { return automaticSpeechRecognitionEnabled; }
			set { 
				this.automaticSpeechRecognitionEnabled = value;
				this.automaticSpeechRecognitionEnabledModificationEnabled = true;
			}
		}

		/// <summary>
		/// Indicates whether the <see cref="AutomaticSpeechRecognitionEnabled">Automatic speech recognition</see> setting has been modified.
		/// </summary>
		[JsonIgnore]
		public bool AutomaticSpeechRecognitionEnabledModificationEnabled {
			get { return automaticSpeechRecognitionEnabledModificationEnabled; }
		}

		/// <summary>
		/// UM call anonymously setting. Sets UMOptions flags.
		/// If value is chosen other than <see cref="ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.AdmEx_AllowUmCallsFromNonUsers_SearchAndUnauthenticated ">SearchAndUnauthenticated </see> (default value),
		/// <see cref="AnonymousCallersCanLeaveMessages">"Anonymous callers can leave messages" parameter</see> is ignored 
		/// because it indicates that anonymous calls are prohibited (i.e. this parameter is meaningful only when value of this parameter is
		/// set to <see cref="ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.AdmEx_AllowUmCallsFromNonUsers_SearchAndUnauthenticated ">SearchAndUnauthenticated </see>)
		/// </summary>
		/// <remarks>
		/// Corresponds to sum of values of <see cref="ADM_EXCHANGE_UMOPTIONSFLAG_ENUM.exOptionsAllowCallsFromSearch"/>,
		/// <see cref="ADM_EXCHANGE_UMOPTIONSFLAG_ENUM.exOptionsAllowUnauthenticatedCalls"/> flags of UMOptions property.
		/// </remarks>
		private ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM allowUmCallsFromNonUsersFlag;
		/// <summary>
		/// The flag and AnonymousCallersCanLeaveMessages are tracked separately; this class does
		/// not enforce the rule that the latter applies only with SearchAndUnauthenticated.
		/// </summary>
		private bool allowUMCallsFromNonUsersFlagModificationEnabled;

		public ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM AllowUMCallsFromNonUsersFlag {
			get { return allowUmCallsFromNonUsersFlag; }
			// Any enum value, including one not defined, is stored and marked; no check on the
			// combination is done here.
			set { 
				this.allowUmCallsFromNonUsersFlag = value;
				this.allowUMCallsFromNonUsersFlagModificationEnabled = true;
			}
		}

		/// <summary>
		/// Specifies whether the value corresponding to <see cref="AllowUMCallsFromNonUsersFlag">Allow UM calls from non users setting</see> has been modified.
		/// </summary>
		[JsonIgnore]
		public bool AllowUMCallsFromNonUsersFlagModificationEnabled {
			get { return allowUMCallsFromNonUsersFlagModificationEnabled; }
		}

		private bool faxEnabled;
		private bool faxEnabledModificationEnabled;

		/// <summary>
		/// Determines whether fax reception is enabled for user. Value is only meaningful when underlying UM policy or
		/// billing plan allow fax reception at all. Otherwise this setting is ignored.
		/// </summary>
		public bool FaxEnabled {
			get { return faxEnabled; }
			set {
				this.faxEnabled = value;
				this.faxEnabledModificationEnabled = true;
			}
		}

		/// <summary>
		/// Indicates whether value corresponding to <see cref="FaxEnabled">Fax enabled setting</see> has been modified.
		/// </summary>
		[JsonIgnore]
		public bool FaxEnabledModificationEnabled {
			get { return faxEnabledModificationEnabled; }
		}

		/// <summary>
		/// The doc comment above the next field describes AnonymousCallersCanLeaveMessages and its
		/// flag.
		/// </summary>
		private bool anonymousCallersCanLeaveMessages;
		/// <summary>
		/// Corresponds to UM call access setting "Anonymous callers can leave messages" (<see cref="ADM_EXCHANGE_UMOPTIONSFLAG_ENUM.exOptionsAnonymousCallersCanLeaveMessages"/> UMOptions flag).
		/// This setting is only meaningful when value of <see cref="AllowUMCallsFromNonUsersFlag"/> is set to <see cref="ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.AdmEx_AllowUmCallsFromNonUsers_SearchAndUnauthenticated ">SearchAndUnauthenticated </see> (default value).
		/// </summary>
		private bool anonymousCallersCanLeaveMessagesModificationEnabled;

		public bool AnonymousCallersCanLeaveMessages {
			get { return anonymousCallersCanLeaveMessages; }
			set {
				this.anonymousCallersCanLeaveMessages = value;
				this.anonymousCallersCanLeaveMessagesModificationEnabled = true;
			}
		}

		/// <summary>
		/// Indicates whether <see cref="AnonymousCallersCanLeaveMessages"/> has been modified.
		/// </summary>
		[JsonIgnore]
		public bool AnonymousCallersCanLeaveMessagesModificationEnabled {
			get { return anonymousCallersCanLeaveMessagesModificationEnabled; }
		}

		private bool callAnsweringRulesEnabled;
		private bool callAnsweringRulesEnabledModificationEnabled;
		/// <summary>
		/// <para>Corresponds to call answering rules setting. Corresponding sub options: <see cref="ADM_EXCHANGE_UMOPTIONSFLAG_ENUM.exOptionsAllowAssistant"/> flag
		/// of <c>UMOptions</c> property.</para>
		/// <example>
		/// <para>In EMC power users can find this setting in section <i>Phone and Voice Features</i>. Attribute is checkbox
		/// with the text <i>Allow call answering rules</i>.</para>
		/// <para>In Adaxes this setting is available in <i>Voice Features</i> page of Outlook Voice Access if mailbox feature
		/// present according to <see cref="Policy">mailbox policy</see> or
		/// <see cref="Daldalio.Adaxes.Web.Common.Directory.Exchange.ExchangeUMMailboxPolicy.AllowOutlookVoiceAccess"/> federative setting specifies.</para> 
		/// </example>
		/// </summary>
		public bool CallAnsweringRulesEnabled {
			get { return callAnsweringRulesEnabled; }
			set {
				this.callAnsweringRulesEnabled = value;
				this.callAnsweringRulesEnabledModificationEnabled = true;
			}
		}

		/// <summary>
		/// Indicates whether <see cref="CallAnsweringRulesEnabled"/> has been modified.
		/// </summary>
		[JsonIgnore]
		public bool CallAnsweringRulesEnabledModificationEnabled {
			get { return callAnsweringRulesEnabledModificationEnabled; }
		}
		#endregion

		/// <summary>
		/// Parameters for enabling Outlook Voice Access features.
		/// </summary>
		public ExchangeMailboxUMFeatureEnableParameters FeatureEnableParameters {
			get { return featureEnableParameters; }
			set { featureEnableParameters = value; }
		}
	}

	/// <summary>
	/// Additional parameters of the mailbox feature enable action specific to
	/// <see cref="ExchangeMailboxUMFeature">Exchange Outlook Voice Access Feature</see>.
	/// </summary>
	public class ExchangeMailboxUMFeatureEnableParameters {
		/// <summary>
		/// Plain values with no change flags; they are read only when the feature is enabled.
		/// </summary>
		private ExchangeConfigurationObjectIdentifier policy;

		/// <summary>
		/// <para>UM policy of the enabled Outlook Voice Access features.</para>
		/// <para>UM policies that are available for this mailbox can be obtained by retrieving
		/// <c>ActionMetaData</c> of action <see cref="ADM_EXCHANGE_ACTIONTYPE_ENUM.EnableMailboxFeature"/> of the enabled mailbox object.
		/// The value of this property can also be obtained from the template mailbox.
		/// </para>
		/// <para>If not set, UM Policy copied from the template mailbox. The value for this parameter is specified as
		/// value for the second element of <c>ConfigurationObjectPolicyOverride</c> property of <c>MSExchUMDt</c> of the dialplan
		/// to which this mailbox belongs.</para>
		/// </summary>
		public ExchangeConfigurationObjectIdentifier Policy {
			get { return policy; }
			set { policy = value; }
		}

		private bool generatePinAutomatically;

		/// <summary>
		/// <para>Gets/sets whether to generate PIN automatically when enabling Outlook Voice Access. Value is taken from the
		/// template mailbox. No additional checks are made when setting this value. It's user responsibility to set this
		/// value <c>false</c>, only when this behavior is possible, by UM policies.</para>
		/// <para>This value is used only when settings Outlook Voice Access, not Voice Mail Settings
		/// <list type="alphabetical">
		/// 	<item><description>If set to <c>false</c>, mailbox pin is set to the value specified in <see cref="Pin"/></description></item>
		/// 	<item><description>If set to <c>true</c>, Exchange auto-generates new PIN 8 digits length by default and sets <see cref="PinExpired">PIN expired</see> parameter</description></item>
		/// 	</list>
		/// </para>
		/// </summary>
		public bool GeneratePinAutomatically {
			get { return generatePinAutomatically; }
			set { generatePinAutomatically = value; }
		}

		/// <summary>
		/// The PIN is held as plain text; nothing here checks it against GeneratePinAutomatically
		/// or the policy.
		/// </summary>
		private string pin;

		/// <summary>
		/// <para>Sets/gets PIN of the new Exchange 2010 mailbox. Required if <see cref="GeneratePinAutomatically">GeneratePinAutomatically</see> parameter is set <c>false</c>.
		/// Must correspond to CallerNames options specified by <see cref="Policy"/>. If specified PIN does not obey
		/// to UM policy, UM mailbox won't get enabled.</para>
		/// </summary>
		public string Pin {
			get { return pin; }
			set { pin = value; }
		}

		private bool pinExpired;

		/// <summary>
		/// <para>Gets/sets whether user will be asked to change a PIN the next time him or her logs on to a telephone user interface in Outlook Voice Access</para>
		/// <para>Corresponds to PinExpired parameter of <c>Enable-UMMailbox</c> cmdlet of Exchange Server 2010</para>
		/// </summary>
		public bool PinExpired {
			get { return pinExpired; }
			set { pinExpired = value; }
		}

		private string extension;

		/// <summary>
		/// <para>Gets/sets the subscriber's extension number.</para> 
		/// <para>If no value is specified, it will be copied from the template mailbox. If template doesn't have one, extension will be set to
		/// primary SMTP proxy address localpart.</para>
		/// </summary>
		public string Extension {
			get { return extension; }
			set { extension = value; }
		}

		private string sipResourceIdentifier;

		/// <summary>
		/// <para><i>Exchange 2010 only</i></para>
		/// <para>Gets/sets Subscriber SIP URI for subscribers hosted on Microsoft SIP servers.</para>
		/// </summary>
		public string SipResourceIdentifier {
			get { return sipResourceIdentifier; }
			set { sipResourceIdentifier = value; }
		}

		private string e164Address;
		/// <summary>
		/// <para><i>Exchange 2010 only</i></para>
		/// <para>Gets/sets the subscriber's E.164 address.</para> 
		/// <para>When dial plan uri type is set to <c>E.164</c>
		/// all calls for subscribers within this plan will be forwarded to Exchange as E.164 numbers.
		/// If value not specified, it will be copied from the template mailbox, if template has one, otherwise it will be generated automatically.</para>
		/// </summary>
		public string E164Address {
			get { return e164Address; }
			set { e164Address = value; }
		}
	}
}
