/*
 * Exposes an Exchange mailbox's Unified Messaging settings as one feature object whose editable
 * settings live in the base class's Parameters dictionary. The constructor registers one parameter
 * per setting under a string key, and each public property reads or writes that parameter through
 * a cast to the type registered for its key. Most settings have a matching ModificationEnabled
 * flag stored on the same parameter. Read-only status values (lockout, dial plan, SIP and E.164
 * addresses, extension number) are kept in private fields that are copied from and to an
 * additional-data object during property-list loading and saving. Value-reference resolution and
 * serialization always call the base implementation first and then handle the UM-specific parts.
 */
namespace Daldalio.Adaxes.Adsi.Exchange
{
    using System;
    using Daldalio.Adaxes.Utils.ValueReferences;
    using System.Collections.Generic;
    using Daldalio.Adaxes.Interop.Adsi;
    using Resources;
    using Daldalio.Adaxes.Interop.Adsi.Exchange;

    /// <summary>
    /// <para>Provides access to the Unified Messaging enablement interface.</para>
    /// </summary>
    [Serializable]
    internal class AdmExchangeMailboxUnifiedMessagingFeature : AdmExchangeMailboxFeature, IAdmExchangeMailboxUnifiedMessagingFeature
    {
        /// <summary>
        /// Status fields with no public setters: LoadFromPropertyList fills them from the
        /// additional data, SaveToPropertyList writes them back, and the internal properties near
        /// the end of the class are the only other way to change them.
        /// </summary>
        private ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM lockedOut;
        private string dialPlan;
        private string sipResourceIdentifier;
        private string e164Address;
        private string extensionNumber;

        /// <summary>
        /// Dictionary keys into Parameters; the same constant is used by the constructor, the
        /// paired value and flag properties, and ResolveValueReferences, so every use must name
        /// exactly the same key.
        /// </summary>
        private const string ResetPinParamsName = "ResetPinParams";
        private const string PolicyName = "Policy";
        private const string OperatorNumberName = "OperatorNumber";
        private const string ExtentionsName = "Extentions";

        private const string AutomaticSpeechRecognitionEnabledName = "AutomaticSpeechRecognitionEnabled";
        private const string AllowUMCallsFromNonUsersFlagName = "AllowUMCallsFromNonUsersFlag";
        private const string AnonymousCallersCanLeaveMessagesName = "AnonymousCallersCanLeaveMessages";
        private const string FaxEnabledName = "FaxEnabled";
        private const string CallAnsweringRulesEnabledName = "CallAnsweringRulesEnabled";


        /// <summary>
        /// <para>Initializes a new instance of the AdmExchangeMailboxUnifiedMessagingFeature class.</para>
        /// </summary>
        public AdmExchangeMailboxUnifiedMessagingFeature()
            : base("adm-MsExchUMEnabled")
        {

            // Each registration fixes the concrete parameter type for its key. The property
            // accessors below cast to that type, so changing a type here without changing the
            // matching casts makes those accessors throw InvalidCastException at run time.
            this.Parameters.Add(ResetPinParamsName, new UMResetPinParamsValueParameter());
            this.Parameters.Add(PolicyName, new AdmExchangeConfigurationObjectReferenceValueParameter("msExchUMTemplateLink", ExchangeConfigurationObjectReferenceType.UMMailboxPolicy));
            this.Parameters.Add(OperatorNumberName, new StringValueExchangeParameter("msExchUMOperatorNumber"));
            this.Parameters.Add(ExtentionsName, new UMExtentionsParameter());
            this.Parameters.Add(AutomaticSpeechRecognitionEnabledName, new BooleanValueExchangeParameter("adm-MsExchUMAutoSpeechRecognitionEnabled"));
            // The non-user call flag is stored as a plain integer parameter rather than as an
            // enum; the AllowUMCallsFromNonUsersFlag property converts between the two.
            this.Parameters.Add(AllowUMCallsFromNonUsersFlagName, new IntValueExchangeParameter("msExchUMListInDirectorySearch"));
            this.Parameters.Add(FaxEnabledName, new BooleanValueExchangeParameter("adm-MsExchUMFaxEnabled"));
            this.Parameters.Add(AnonymousCallersCanLeaveMessagesName, new BooleanValueExchangeParameter("adm-MsExchUMAnonymousCanLeaveMessages"));
            this.Parameters.Add(CallAnsweringRulesEnabledName, new BooleanValueExchangeParameter("adm-MsExchUMCallAnswerRulesEnabled"));
        }

        public ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM LockedOut
        {
            // Returns the value held in the lockedOut field; there is no conversion.
            get { return this.LockedOutInternal; }
        }

        public string DialPlan
        {
            // Null is returned as an empty string, so public callers never see null.
            // DialPlanInternal still returns the raw field, which can be null. The next three
            // getters follow the same rule.
            get { return this.dialPlan == null ? string.Empty : this.dialPlan; }
        }

        public string SipResourceIdentifier
        {
            get { return this.sipResourceIdentifier == null ? string.Empty : this.sipResourceIdentifier; }
        }

        public string E164Address
        {
            get { return this.e164Address == null ? string.Empty : this.e164Address; }
        }

        public string ExtensionNumber
        {
            get { return this.extensionNumber == null ? string.Empty : this.extensionNumber; }
        }

        public bool PinResetEnabled
        {
            // This flag lives on the parameter itself, separately from its value. A property and
            // its ModificationEnabled counterpart can therefore be set independently, and setting
            // a value does not set its flag.
            get { return this.Parameters[ResetPinParamsName].ModificationEnabled; }
            set { this.Parameters[ResetPinParamsName].ModificationEnabled = value; }
        }

        public IAdmExchangeUMResetPinParams PinResetParameters
        {
            // Goes through the interface-typed Value of the parameter; PinResetParametersInternal
            // reaches the same parameter through ValueInternal.
            get { return ((UMResetPinParamsValueParameter)this.Parameters[ResetPinParamsName]).Value; }
            set { ((UMResetPinParamsValueParameter)this.Parameters[ResetPinParamsName]).Value = value; }
        }

        public IAdmObjectReference Policy
        {
            // The Policy key was registered as a configuration-object reference parameter, so this
            // cast depends on that registered type being usable as
            // AdmObjectReferenceValueParameter.
            get { return ((AdmObjectReferenceValueParameter)this.Parameters[PolicyName]).Value; }
            set { ((AdmObjectReferenceValueParameter)this.Parameters[PolicyName]).Value = value; }
        }

        public bool PolicyModificationEnabled
        {
            get { return this.Parameters[PolicyName].ModificationEnabled; }
            set { this.Parameters[PolicyName].ModificationEnabled = value; }
        }

        public string OperatorNumber
        {
            get { return ((StringValueExchangeParameter)this.Parameters[OperatorNumberName]).Value; }
            set { ((StringValueExchangeParameter)this.Parameters[OperatorNumberName]).Value = value; }
        }

        public bool OperatorNumberModificationEnabled
        {
            get { return this.Parameters[OperatorNumberName].ModificationEnabled; }
            set { this.Parameters[OperatorNumberName].ModificationEnabled = value; }
        }

        public IAdmExchangeUMProxyAddressModificationCollection Extensions
        {
            get { return ((UMExtentionsParameter)this.Parameters[ExtentionsName]).Value; }
            set { ((UMExtentionsParameter)this.Parameters[ExtentionsName]).Value = value; }
        }

        public bool ExtensionsModificationEnabled
        {
            get { return this.Parameters[ExtentionsName].ModificationEnabled; }
            set { this.Parameters[ExtentionsName].ModificationEnabled = value; }
        }

        public bool AutomaticSpeechRecognitionEnabled
        {
            get { return ((BooleanValueExchangeParameter)this.Parameters[AutomaticSpeechRecognitionEnabledName]).Value; }
            set { ((BooleanValueExchangeParameter)this.Parameters[AutomaticSpeechRecognitionEnabledName]).Value = value; }
        }

        public bool AutomaticSpeechRecognitionEnabledModificationEnabled
        {
            get { return this.Parameters[AutomaticSpeechRecognitionEnabledName].ModificationEnabled; }
            set { this.Parameters[AutomaticSpeechRecognitionEnabledName].ModificationEnabled = value; }
        }

        public ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM AllowUMCallsFromNonUsersFlag
        {
            get
            {
                IntValueExchangeParameter value = ((IntValueExchangeParameter)this.Parameters[AllowUMCallsFromNonUsersFlagName]);
                // An unset value or 1 reads as SEARCHENABLED, and any other stored number reads as
                // NONE. For example, null gives SEARCHENABLED, 1 gives SEARCHENABLED, and 0 or 5
                // give NONE, so an unset parameter and an explicit 1 look the same to callers.
                return !value.ValueInternal.HasValue || value.ValueInternal == 1 ?
                    ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_SEARCHENABLED :
                    ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE;
            }
            // Stores the enum's underlying integer without checking its range. A value other than
            // 1 written here comes back through the getter as NONE.
            set { ((IntValueExchangeParameter)this.Parameters[AllowUMCallsFromNonUsersFlagName]).Value = (int)value; }
        }

        public bool AllowUMCallsFromNonUsersFlagModificationEnabled
        {
            get { return this.Parameters[AllowUMCallsFromNonUsersFlagName].ModificationEnabled; }
            set { this.Parameters[AllowUMCallsFromNonUsersFlagName].ModificationEnabled = value; }
        }

        public bool FaxEnabled
        {
            get { return ((BooleanValueExchangeParameter)this.Parameters[FaxEnabledName]).Value; }
            set { ((BooleanValueExchangeParameter)this.Parameters[FaxEnabledName]).Value = value; }
        }

        public bool FaxEnabledModificationEnabled
        {
            get { return this.Parameters[FaxEnabledName].ModificationEnabled; }
            set { this.Parameters[FaxEnabledName].ModificationEnabled = value; }
        }

        public bool AnonymousCallersCanLeaveMessages
        {
            get { return ((BooleanValueExchangeParameter)this.Parameters[AnonymousCallersCanLeaveMessagesName]).Value; }
            set { ((BooleanValueExchangeParameter)this.Parameters[AnonymousCallersCanLeaveMessagesName]).Value = value; }
        }

        public bool AnonymousCallersCanLeaveMessagesModificationEnabled
        {
            get { return this.Parameters[AnonymousCallersCanLeaveMessagesName].ModificationEnabled; }
            set { this.Parameters[AnonymousCallersCanLeaveMessagesName].ModificationEnabled = value; }
        }

        public bool CallAnsweringRulesEnabled
        {
            get { return ((BooleanValueExchangeParameter)this.Parameters[CallAnsweringRulesEnabledName]).Value; }
            set { ((BooleanValueExchangeParameter)this.Parameters[CallAnsweringRulesEnabledName]).Value = value; }
        }

        public bool CallAnsweringRulesEnabledModificationEnabled
        {
            get { return this.Parameters[CallAnsweringRulesEnabledName].ModificationEnabled; }
            set { this.Parameters[CallAnsweringRulesEnabledName].ModificationEnabled = value; }
        }

        public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
        {
            get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING; }
        }

        public override object EnableParameters {
            get { return base.EnableParameters; }
            set {
                // Only null or an AdmExchangeEnableUMMailboxParams instance is accepted; anything
                // else raises a COM exception built with HRESULT 0x80005008. LoadFromPropertyList
                // relies on this guard when it casts EnableParameters without a type check.
                if (value != null && !(value is AdmExchangeEnableUMMailboxParams))
                    throw new Adaxes.Adsi.ComExceptionBuilder(unchecked((int)0x80005008), null).CreateException();

                base.EnableParameters = value;
            }
        }

        internal override void ResolveValueReferences(ResolveValueReferenceContext context, string targetObjectType, List<string> warnings)
        {
            // The base is resolved first, then the enable parameters if they are of the UM type,
            // then the four parameters that can hold references. The Boolean and integer
            // parameters are not resolved here.
            base.ResolveValueReferences(context, targetObjectType, warnings);

            AdmExchangeEnableUMMailboxParams admEnableParams = this.EnableParameters as AdmExchangeEnableUMMailboxParams;
            if (admEnableParams != null)
                admEnableParams.ResolveContainedValueReferences(context, warnings);

            // The reset-PIN parameter is resolved with a null parameter name. The other three pass
            // the Exchange parameter name for their setting along with the shared warnings list.
            this.Parameters[ResetPinParamsName].ResolveContainedValueReferences(context, null, warnings);
            this.Parameters[OperatorNumberName].ResolveContainedValueReferences(context, ExchangeParameterNames.ExchangeUnifiedMessagingPersonalOperatorExtension, warnings);
            this.Parameters[PolicyName].ResolveContainedValueReferences(context, ExchangeParameterNames.ExchangeUnifiedMessagingMailboxPolicy, warnings);
            this.Parameters[ExtentionsName].ResolveContainedValueReferences(context, ExchangeParameterNames.ExchangeUnifiedMessagingMailboxExtensions, warnings);
        }

        internal override ExchangeParameterContainerAdditionalData CreateEmptyAdditionalData()
        {
            // Supplies the UM-specific additional-data type. SaveToPropertyList and
            // LoadFromPropertyList cast the additional data they receive to this type, so callers
            // must pass an object created here.
            return new ExchangeMailboxUnifiedMessagingFeatureAdditionalData();
        }

        internal override void LoadFromPropertyList(PropertyListSerializationContext context, ExchangeParameterContainerAdditionalData additionalData)
        {
            // The base load has already run, so EnableParameters reflects the loaded data before
            // it is checked below.
            base.LoadFromPropertyList(context, additionalData);

            if (this.EnableParameters != null)
            {
                // This is a hard cast rather than an "as" check. It throws if a non-UM object
                // reached EnableParameters without passing through this class's setter.
                AdmExchangeEnableUMMailboxParams umParams = (AdmExchangeEnableUMMailboxParams)this.EnableParameters;
                // A policy reference inside the enable parameters is added to the context's
                // DeserializedObjectReferences list, alongside the references the base load
                // handled.
                if (umParams.PolicyInternal != null)
                    context.DeserializedObjectReferences.Add(umParams.PolicyInternal);
            }

            // When no additional data is supplied, the status fields keep whatever values they
            // already had instead of being cleared.
            if (additionalData != null)
            {
                ExchangeMailboxUnifiedMessagingFeatureAdditionalData umAdditionalData = (ExchangeMailboxUnifiedMessagingFeatureAdditionalData)additionalData;

                this.lockedOut = umAdditionalData.LockedOut;
                this.dialPlan = umAdditionalData.DialPlan;
                this.sipResourceIdentifier = umAdditionalData.SipResourceIdentifier;
                this.e164Address = umAdditionalData.E164Address;
                this.extensionNumber = umAdditionalData.ExtensionNumber;
            }
        }

        internal override void SaveToPropertyList(PropertyListSerializationContext context, bool saveModificationsOnly, ExchangeParameterContainerAdditionalData additionalData)
        {
            // The base save runs first, and then the UM status fields are written into the same
            // additional-data object.
            base.SaveToPropertyList(context, saveModificationsOnly, additionalData);

            // Unlike the load path, there is no null check here. The additional data must be a
            // non-null ExchangeMailboxUnifiedMessagingFeatureAdditionalData, or the cast throws
            // InvalidCastException or the assignments below throw NullReferenceException. The raw
            // fields are copied, so null strings are kept as null rather than turned into empty
            // strings.
            ExchangeMailboxUnifiedMessagingFeatureAdditionalData umAdditionalData = (ExchangeMailboxUnifiedMessagingFeatureAdditionalData)additionalData;

            umAdditionalData.LockedOut = this.lockedOut;
            umAdditionalData.DialPlan = this.dialPlan;
            umAdditionalData.SipResourceIdentifier = this.sipResourceIdentifier;
            umAdditionalData.E164Address = this.e164Address;
            umAdditionalData.ExtensionNumber = this.extensionNumber;
        }

        /// <summary>
        /// Internal read-write access to the status field that the public LockedOut property only
        /// reads. The next four properties do the same for the string fields.
        /// </summary>
        internal ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM LockedOutInternal
        {
            get { return this.lockedOut; }
            set { this.lockedOut = value; }
        }

        internal string DialPlanInternal
        {
            get { return this.dialPlan; }
            set { this.dialPlan = value; }
        }

        internal string SipResourceIdentifierInternal
        {
            get { return this.sipResourceIdentifier; }
            set { this.sipResourceIdentifier = value; }
        }

        internal string E164AddressInternal
        {
            get { return this.e164Address; }
            set { this.e164Address = value; }
        }

        internal string ExtensionNumberInternal
        {
            get { return this.extensionNumber; }
            set { this.extensionNumber = value; }
        }

        internal AdmExchangeUMResetPinParams PinResetParametersInternal
        {
            // Reads and writes the parameter's ValueInternal, which has the concrete
            // AdmExchangeUMResetPinParams type, instead of the interface-typed Value used by
            // PinResetParameters. PolicyInternal and ExtensionsInternal below follow the same
            // pattern for their parameters.
            get { return ((UMResetPinParamsValueParameter)this.Parameters[ResetPinParamsName]).ValueInternal; }
            set { ((UMResetPinParamsValueParameter)this.Parameters[ResetPinParamsName]).ValueInternal = value; }
        }

        internal AdmObjectReference PolicyInternal
        {
            get { return ((AdmObjectReferenceValueParameter)this.Parameters[PolicyName]).ValueInternal; }
            set { ((AdmObjectReferenceValueParameter)this.Parameters[PolicyName]).ValueInternal = value; }
        }

        internal AdmExchangeUMProxyAddressModificationCollection ExtensionsInternal
        {
            get { return ((UMExtentionsParameter)this.Parameters[ExtentionsName]).ValueInternal; }
            set { ((UMExtentionsParameter)this.Parameters[ExtentionsName]).ValueInternal = value; }
        }
    }
}
