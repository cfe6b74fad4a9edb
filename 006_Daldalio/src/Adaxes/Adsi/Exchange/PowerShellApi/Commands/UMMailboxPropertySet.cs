using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    /// <summary>
    /// Relfect parameters of commands Enable-UMMailbox, Disable-UMMailbox and Set-UMMailbox.
    /// </summary>
    internal class UMMailboxPropertySet : PSPropertySet
    {
        public const string AllowUMCallsFromNonUsersName = "AllowUMCallsFromNonUsers"; //converter used
        public const string AnonymousCallersCanLeaveMessagesName = "AnonymousCallersCanLeaveMessages";
        public const string AutomaticSpeechRecognitionEnabledName = "AutomaticSpeechRecognitionEnabled";
        public const string CallAnsweringRulesEnabledName = "CallAnsweringRulesEnabled";
        public const string FaxEnabledName = "FaxEnabled";
        public const string OperatorNumberName = "OperatorNumber";
        public const string UMMailboxPolicyName = "UMMailboxPolicy";

        //Read-only properties
        public const string UMDialPlanName = "UMDialPlan";
        public const string ExtensionsName = "Extensions";
        public const string SIPResourceIdentifierName = "SIPResourceIdentifier";

        public UMMailboxPropertySet()
        {
            // This is the only property here with its own converter, so AllowUMCallsFromNonUsers
            // is held as the flag enum rather than as raw shell text.
            this.Properties.Add(AllowUMCallsFromNonUsersName, new PSProperty(AllowUMCallsFromNonUsersName, AllowUMCallsFromNonUsersPSPropertyConverter.Instanse));
            // Properties added without a converter keep whatever value the shell returns; the
            // boolean getters below rely on GetValueAsBoolean to read them.
            this.Properties.Add(AnonymousCallersCanLeaveMessagesName, new PSProperty(AnonymousCallersCanLeaveMessagesName));
            this.Properties.Add(AutomaticSpeechRecognitionEnabledName, new PSProperty(AutomaticSpeechRecognitionEnabledName));
            this.Properties.Add(CallAnsweringRulesEnabledName, new PSProperty(CallAnsweringRulesEnabledName));
            this.Properties.Add(FaxEnabledName, new PSProperty(FaxEnabledName));
            this.Properties.Add(OperatorNumberName, new PSProperty(OperatorNumberName));
            this.Properties.Add(UMMailboxPolicyName, new PSProperty(UMMailboxPolicyName, StringPSPropertyConverter.Instance));

            // UMDialPlan, Extensions and SIPResourceIdentifier are read-only settings, filled from
            // the shell output rather than passed to Set-UMMailbox.
            this.Properties.Add(UMDialPlanName, new PSProperty(UMDialPlanName, StringPSPropertyConverter.Instance));
            // Extensions uses the string array converter so that the getter can cast the stored
            // value straight to string[].
            this.Properties.Add(ExtensionsName, new PSProperty(ExtensionsName, PrimitivesPSPropertyConverter.StringsConverter));
            this.Properties.Add(SIPResourceIdentifierName, new PSProperty(SIPResourceIdentifierName));
        }

        #region Parameters of command

        /// <summary>
        /// <para>When the				AllowUMCallsFromNonUsers parameter is set to				AllowCallsFromSubscribers, only users who are enabled for Exchange Unified Messaging can dial into Exchange Unified Messaging and access their Exchange 2010 mailbox.</para><para>When the				AllowUMCallsFromNonUsers parameter is set to				AllowCallsFromSubscribersInSameDialPlan, the Unified Messaging-enabled user can be homed on a UM-enabled server in a different Active Directory site, but must be homed in the same Unified Messaging (UM) dial plan.</para><para>When the				AllowUMCallsFromNonUsers parameter is set to				AllowCallsFromSubscribersInSameSite, the UM-enabled user must be homed in the same Active Directory site and UM dial plan.</para><para>When the				AllowUMCallsFromNonUsers parameter is set to				AllowCallsFromSubscribersInSameDialPlanGroup, the UM-enabled user must be homed in the same DialPlanRestriction or a UM dial plan location that had at least two dial plans where neither of those dial plans had a
        /// configured restriction, which is a DialPlanRestriction for the UM
        /// dial plan.</para><para>When the				AllowUMCallsFromNonUsers parameter is set to				AnonymousCallersCanLeaveMessages, non-UMIP-enabled users have partial read access to the contacts in the global address list (GAL) and can leave a voice message after providing the name or email address of the person they want to reach.			</para>
        /// </summary>
        public ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM AllowUMCallsFromNonUsers
        {
            get
            {
                object psValue = this.Properties[AllowUMCallsFromNonUsersName].Value;
                // An unset value maps to the enum default instead of throwing on the unboxing cast
                // below.
                if (psValue == null)
                {
                    return default(ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM);
                }
                // The unboxing cast holds only while the converter stores the flag enum type
                // itself, so any other type stored here would throw.
                return (ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM)psValue;
            }
            set
            {
                this.Properties[AllowUMCallsFromNonUsersName].Value = value;
            }
        }

        /// <summary>
        /// <para>The				AnonymousCallersCanLeaveMessages parameter specifies whether the					caller ID is blocked for non-UM-enabled callers. When				AnonymousCallersCanLeaveMessages will be specified, Caller ID should not be blocked for non-UM-enabled callers. By default, Caller ID is not blocked forcallers.				</para>
        /// </summary>
        public bool AnonymousCallersCanLeaveMessages
        {
            get
            {
                // An unset value reads as false, so a caller cannot tell a value that was never
                // loaded from one that is off.
                return this.Properties[AnonymousCallersCanLeaveMessagesName].GetValueAsBoolean(false);
            }
            set
            {
                this.Properties[AnonymousCallersCanLeaveMessagesName].Value = value;
            }
        }

        /// <summary>
        /// <para>The				AutomaticSpeechRecognitionEnabled parameter specifies whether automatic speech recognition (ASR) is enabled for the mailbox. The default value is $false.			</para>
        /// </summary>
        public bool AutomaticSpeechRecognitionEnabled
        {
            get
            {
                return this.Properties[AutomaticSpeechRecognitionEnabledName].GetValueAsBoolean(false);
            }
            set
            {
                this.Properties[AutomaticSpeechRecognitionEnabledName].Value = value;
            }
        }

        /// <summary>
        /// <para>The				CallAnsweringRulesEnabled parameter specifies whether rules for transferring calls are applied when someone calls the user. This setting applies to Exchange Unified Messaging and MicrosoftOffice Outlook Voice Access. This command doesn't affect the user's Exchange Server 2003 mailbox rules.	</para>
        /// </summary>
        public bool CallAnsweringRulesEnabled
        {
            get
            {
                return this.Properties[CallAnsweringRulesEnabledName].GetValueAsBoolean(false);
            }
            set
            {
                this.Properties[CallAnsweringRulesEnabledName].Value = value;
            }
        }

        /// <summary>
        /// <para>The				FaxEnabled parameter specifies whether the user can received inbound faxes. The default value is $true.			</para>
        /// </summary>
        public bool FaxEnabled
        {
            get
            {
                // This falls back to false when the value is unset, even though the summary gives
                // true as the server default.
                return this.Properties[FaxEnabledName].GetValueAsBoolean(false);
            }
            set
            {
                this.Properties[FaxEnabledName].Value = value;
            }
        }

        /// <summary>
        /// <para>The				OperatorNumber parameter specifies the phone number to use for the operator when there aren't any operator extensions configured in the UM dial plan. If an operator extension is defined in the UM dial plan, the operator extension takes precedence over the phone number specified for this parameter. The OperatorNumber parameter is required when you create a mailbox with the					Remote parameter or with the					ADsPath parameter, and no operator extension is set in the UM dial plan.			</para>
        /// </summary>
        public string OperatorNumber
        {
            get
            {
                // A direct cast, so the stored value must be a string or null.
                return (string)this.Properties[OperatorNumberName].Value;
            }
            set
            {
                this.Properties[OperatorNumberName].Value = value;
            }
        }

        /// <summary>
        /// <para>The				UMMailboxPolicy parameter specifies the Unified Messaging (UM) mailbox policy that the user is applied to.				</para>
        /// </summary>
        public string UMMailboxPolicy
        {
            get
            {
                return (string)this.Properties[UMMailboxPolicyName].Value;
            }
            set
            {
                this.Properties[UMMailboxPolicyName].Value = value;
            }
        }
        #endregion

        #region read-only properties
        public string UMDialPlan
        {
            get
            {
                return this.Properties[UMDialPlanName].GetValueAs<string>();
            }
            internal set
            {
                this.Properties[UMDialPlanName].Value = value;
            }
        }

        public string[] Extensions
        {
            get
            {
                // This cast needs the value to be a string array already, which the strings
                // converter registered in the constructor provides.
                return (string[])this.Properties[ExtensionsName].Value;
            }
            set
            {
                this.Properties[ExtensionsName].Value = value;
            }
        }

        public string SipResourceIdentifier
        {
            get
            {
                return this.Properties[SIPResourceIdentifierName].GetValueAs<string>();
            }
            internal set
            {
                this.Properties[SIPResourceIdentifierName].Value = value;
            }
        }
        #endregion
    }
}
