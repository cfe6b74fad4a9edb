/*
 * Keeps the mail-related settings of a directory object as named parameter entries and two nested
 * containers. The constructor fills these in, and typed properties read and write them by casting
 * each stored entry back to its concrete kind. The Exchange version, administrative group,
 * email-address-policy support flag, its error text and the warnings live in fields.
 * SaveToPropertyList copies them into an AdmExchangeMailParametersAdditionalData and
 * LoadFromPropertyList restores them. The SendAs value is fetched on demand: its getter calls
 * EnsureParameterLoaded, which asks the attached loader for a fresh parameter set when the value
 * was never set, swaps in the fetched entry and records that fetch's warnings per mode.
 * SynchronizeWithExchangeVersions resets modifications that the given target versions cannot take,
 * and Create picks the concrete subclass for a parameters type.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;

// ReSharper disable UseObjectOrCollectionInitializer
namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Subclasses supply ParametersType, which SaveToPropertyList writes into the property list.
    /// Create maps the same four enum values to the concrete subclasses.
    /// </summary>
    [Serializable]
    public abstract class AdmExchangeMailParameters : AdmExchangeParametersContainer, IAdmExchangeMailParameters3,
        IAdmExchangeMailParameters2, IAdmExchangeMailParameters, IAdmExchangeParametersContainer
    {
        public abstract ADM_EXCHANGE_MAILPARAMSTYPE_ENUM ParametersType { get; }

        /// <summary>
        /// Starts with ADM_EXCHANGE_UNKNOWN. With no explicit support flag,
        /// IsEmailAddressPolicyEnabledSupported then yields true, since UNKNOWN is not
        /// ADM_EXCHANGE_ONLINE.
        /// </summary>
        protected AdmExchangeMailParameters()
            : this(ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN)
        {
        }

        /// <summary>
        /// Each entry is added under a private name constant, and every property later looks it up
        /// by that same constant and casts it. The cast in the property therefore assumes the type
        /// added here; for example, Alias is added as AliasParameter and read back as
        /// StringValueExchangeParameter.
        /// </summary>
        protected AdmExchangeMailParameters(ADM_EXCHANGE_VERSION exchangeVersionArg)
        {
            exchangeVersion = exchangeVersionArg;

            ExchangeParameter aliasParam = new AliasParameter();
            Parameters.Add(AliasName, aliasParam);

            ExchangeParameter simpleDisplayNameParam = new SimpleDisplayNameParameter();
            Parameters.Add(SimpleDisplayNameName, simpleDisplayNameParam);

            ExchangeParameter emailAddressPolicyEnabledParam = new BooleanValueExchangeParameter(@"adm-MsExchEmailAddressPolicyEnabled");
            Parameters.Add(EmailAddressPolicyEnabledName, emailAddressPolicyEnabledParam);

            ExchangeParameter hiddenFromAddressListsParam = new BooleanValueExchangeParameter(@"msExchHideFromAddressLists");
            Parameters.Add(HiddenFromExchangeAddressListName, hiddenFromAddressListsParam);

            ExchangeParameter emailAddressesParam = new ExchangeProxyAddressesParameter();
            Parameters.Add(EmailAddressesName, emailAddressesParam);

            ExchangeParameter grantSendOnBehalfToParam = new AdmObjectReferencesValueParameter(@"publicDelegates");
            Parameters.Add(GrantSendOnBehalfToName, grantSendOnBehalfToParam);

            ExchangeParameter sendAsParam = new AdmObjectReferencesValueParameter(@"adm-MsExchSendAs");
            Parameters.Add(SendAsName, sendAsParam);

            ExchangeParameter mailTipParam = new StringValueExchangeParameter(@"msExchSenderHintTranslations");
            Parameters.Add(MailTipName, mailTipParam);

            // The custom attributes and mail flow settings are whole containers, so they go into
            // ParameterContainers rather than Parameters. They are read back through
            // CustomAttributesInternal and MailFlowSettingsInternal.
            AdmExchangeCustomAttributes customAttributes = new AdmExchangeCustomAttributes();
            ParameterContainers.Add(CustomAttributesName, customAttributes);

            AdmExchangeMailFlowSettings mailFlowSettings = new AdmExchangeMailFlowSettings();
            ParameterContainers.Add(MailFlowSettingsName, mailFlowSettings);
        }

        #region IAdmExchangeMailParameters member implementations

        public string AdministrativeGroup
        {
            get { return AdministrativeGroupInternal; }
        }

        public string Alias
        {
            get { return ((StringValueExchangeParameter)Parameters[AliasName]).Value; }
            set { ((StringValueExchangeParameter)Parameters[AliasName]).Value = value; }
        }

        /// <summary>
        /// The *ModificationEnabled properties toggle the flag on the stored entry.
        /// SynchronizeWithExchangeVersions checks that flag before it resets an entry.
        /// </summary>
        public bool AliasModificationEnabled
        {
            get { return Parameters[AliasName].ModificationEnabled; }
            set { Parameters[AliasName].ModificationEnabled = value; }
        }

        public IAdmExchangeCustomAttributes CustomAttributes
        {
            get { return CustomAttributesInternal; }
        }

        public IAdmExchangeProxyAddressModificationCollection EmailAddresses
        {
            get { return ((ExchangeProxyAddressesParameter)Parameters[EmailAddressesName]).Value; }
            set { ((ExchangeProxyAddressesParameter)Parameters[EmailAddressesName]).Value = value; }
        }

        public bool EmailAddressesModificationEnabled
        {
            // The proxy-address and object-reference entries expose ModificationsEnabled on their
            // concrete type, and these properties use it instead of the base ModificationEnabled.
            get { return ((ExchangeProxyAddressesParameter)Parameters[EmailAddressesName]).ModificationsEnabled; }
            set { ((ExchangeProxyAddressesParameter)Parameters[EmailAddressesName]).ModificationsEnabled = value; }
        }

        public bool EmailAddressPolicyEnabled
        {
            get { return ((BooleanValueExchangeParameter)Parameters[EmailAddressPolicyEnabledName]).Value; }
            set { ((BooleanValueExchangeParameter)Parameters[EmailAddressPolicyEnabledName]).Value = value; }
        }

        public bool EmailAddressPolicyEnabledModificationEnabled
        {
            get { return Parameters[EmailAddressPolicyEnabledName].ModificationEnabled; }
            set { Parameters[EmailAddressPolicyEnabledName].ModificationEnabled = value; }
        }

        public IAdmObjectReferenceModificationCollection GrantSendOnBehalfTo
        {
            get { return ((AdmObjectReferencesValueParameter)Parameters[GrantSendOnBehalfToName]).Value; }
            set { ((AdmObjectReferencesValueParameter)Parameters[GrantSendOnBehalfToName]).Value = value; }
        }

        public bool GrantSendOnBehalfToModificationEnabled
        {
            get { return ((AdmObjectReferencesValueParameter)Parameters[GrantSendOnBehalfToName]).ModificationsEnabled; }
            set { ((AdmObjectReferencesValueParameter)Parameters[GrantSendOnBehalfToName]).ModificationsEnabled = value; }
        }

        public IAdmObjectReferenceModificationCollection SendAs
        {
            get
            {
                // The getter may trigger a loader fetch in SendAsOnly mode and replace the stored
                // entry. The setter writes straight to whatever entry is stored now, loaded or
                // not.
                return ((AdmObjectReferencesValueParameter)EnsureParameterLoaded(SendAsName,
                    GetExchangeParameterMode.SendAsOnly)).Value;
            }
            set { ((AdmObjectReferencesValueParameter)Parameters[SendAsName]).Value = value; }
        }

        public bool SendAsModificationEnabled
        {
            // Reads the current entry's flag without triggering the lazy load that the SendAs
            // getter can start.
            get { return Parameters[SendAsName].ModificationEnabled; }
            set { Parameters[SendAsName].ModificationEnabled = value; }
        }

        public string MailTip
        {
            get { return ((StringValueExchangeParameter)Parameters[MailTipName]).Value; }
            set { ((StringValueExchangeParameter)Parameters[MailTipName]).Value = value; }
        }

        public bool MailTipModificationEnabled
        {
            get { return Parameters[MailTipName].ModificationEnabled; }
            set { Parameters[MailTipName].ModificationEnabled = value; }
        }

        public ADM_EXCHANGE_VERSION ExchangeVersion
        {
            get { return exchangeVersion; }
        }

        public bool HiddenFromExchangeAddressList
        {
            get { return ((BooleanValueExchangeParameter)Parameters[HiddenFromExchangeAddressListName]).Value; }
            set { ((BooleanValueExchangeParameter)Parameters[HiddenFromExchangeAddressListName]).Value = value; }
        }

        public bool HiddenFromExchangeAddressListModificationEnabled
        {
            get { return Parameters[HiddenFromExchangeAddressListName].ModificationEnabled; }
            set { Parameters[HiddenFromExchangeAddressListName].ModificationEnabled = value; }
        }

        public IAdmExchangeMailFlowSettings MailFlowSettings
        {
            get { return MailFlowSettingsInternal; }
        }

        public string SimpleDisplayName
        {
            get { return ((StringValueExchangeParameter)Parameters[SimpleDisplayNameName]).Value; }
            set { ((StringValueExchangeParameter)Parameters[SimpleDisplayNameName]).Value = value; }
        }

        public bool SimpleDisplayNameModificationEnabled
        {
            get { return Parameters[SimpleDisplayNameName].ModificationEnabled; }
            set { Parameters[SimpleDisplayNameName].ModificationEnabled = value; }
        }

        public string[] GetWarnings()
        {
            // Returns the initial warnings followed by those of every lazily loaded mode.
            return GetWarnings(GetExchangeParameterMode.All);
        }

        /// <summary>
        /// Resets each modification that the target versions cannot take, and reports through
        /// unsupportedModificationsRemovedArg whether anything was reset. newModificationsAddedArg
        /// is always false here. Example: for an empty array, ContainsVersionOnly and
        /// ContainsVersionOrLaterOrUnknown both return false. The policy flag is kept, while a
        /// flagged and modified message moderation and a flagged mail tip are both reset.
        /// </summary>
        public virtual void SynchronizeWithExchangeVersions(ADM_EXCHANGE_VERSION[] versionsArg,
            out bool newModificationsAddedArg, out bool unsupportedModificationsRemovedArg)
        {
            if (versionsArg == null)
                throw new ArgumentNullException(nameof(versionsArg));

            // Both outputs are assigned before the early return, as C# requires for out
            // parameters.
            newModificationsAddedArg = false;
            unsupportedModificationsRemovedArg = false;

            // When modification is disabled for the whole container, nothing is reset and both
            // outputs stay false.
            if (!IsModificationEnabled)
                return;

            // Resets only when every target is Exchange Online. Unlike the mail-flow checks, this
            // does not look at whether the entry holds modifications, so an enabled flag alone
            // reports a removal.
            if (EmailAddressPolicyEnabledModificationEnabled
                    && ContainsVersionOnly(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE))
            {
                Parameters[EmailAddressPolicyEnabledName].Reset();
                unsupportedModificationsRemovedArg = true;
            }

            if (MailFlowSettingsInternal.IsModificationEnabled)
            {
                // Moderation is reset when no target is UNKNOWN or at or above ADM_EXCHANGE_2010
                // in enum order.
                if (MailFlowSettingsInternal.MessageModerationInternal.IsModificationEnabled
                    && MailFlowSettingsInternal.MessageModerationInternal.ContainsModifications
                    && !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010))
                {
                    MailFlowSettingsInternal.MessageModerationInternal.Reset();
                    unsupportedModificationsRemovedArg = true;
                }

                if (MailFlowSettingsInternal.MessageSizeRestrictionsInternal.IsModificationEnabled
                    && MailFlowSettingsInternal.MessageSizeRestrictionsInternal.ContainsModifications
                    && ContainsVersionOnly(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE))
                {
                    MailFlowSettingsInternal.MessageSizeRestrictionsInternal.Reset();
                    unsupportedModificationsRemovedArg = true;
                }

                bool deliveryOptionsModificationsRemoved;
                // The delivery options synchronize themselves whatever their flag. The flag is
                // checked after the call, and only then does their result count toward the
                // reported removal.
                MailFlowSettingsInternal.DeliveryOptionsInternal.SynchronizeWithExchangeVersions(versionsArg,
                    out deliveryOptionsModificationsRemoved);

                if (MailFlowSettingsInternal.DeliveryOptionsInternal.IsModificationEnabled)
                {
                    unsupportedModificationsRemovedArg = unsupportedModificationsRemovedArg
                        || deliveryOptionsModificationsRemoved;
                }
            }

            // Mail tips follow the same version rule as moderation, but are reset whenever their
            // flag is enabled.
            if (MailTipModificationEnabled
                && !ContainsVersionOrLaterOrUnknown(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010))
            {
                Parameters[MailTipName].Reset();
                unsupportedModificationsRemovedArg = true;
            }
        }

        public void Reload(IAdmExchangeMailParametersOps sourceArg)
        {
            if (sourceArg == null)
                throw new ArgumentNullException(nameof(sourceArg));

            // GetMailParameters must return an instance of this class, otherwise the cast throws
            // InvalidCastException. Its state is then copied in through CopyFrom.
            AdmExchangeMailParameters source = (AdmExchangeMailParameters)sourceArg.GetMailParameters();
            CopyFrom(source);
        }

        #endregion

        public bool HasWarnings()
        {
            // Counts only the initial warnings; lazily loaded ones are not included.
            return warnings.Count > 0;
        }

        public bool IsEmailAddressPolicyEnabledSupported
        {
            get
            {
                // An explicit flag, set through loading, copying or the internal property, wins.
                // Otherwise any version except Exchange Online counts as supported, including
                // UNKNOWN.
                return isEmailAddressPolicyEnabledSupported != null
                    ? isEmailAddressPolicyEnabledSupported.Value
                    : exchangeVersion != ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE;
            }
        }

        public void EnsureEmailAddressPolicyEnabledCanBeSet()
        {
            // A null error text means the flag may be set; any stored text is raised as the
            // exception message.
            if (setEmailAddressPolicyEnabledError != null)
                throw new UnwillingToPerformException(setEmailAddressPolicyEnabledError);
        }

        public string[] GetWarnings(GetExchangeParameterMode mode)
        {
            // All gives a new array: the initial warnings, then each lazily loaded mode's array in
            // dictionary order. Initial gives a copy of the initial list. Any other mode gives the
            // array stored for that mode, as the same instance, or an empty array.
            switch (mode)
            {
                case GetExchangeParameterMode.All:
                    var allWarnings = new List<string>();
                    allWarnings.AddRange(warnings);
                    if (lazyLoadedWarnings != null)
                    {
                        foreach (KeyValuePair<GetExchangeParameterMode, string[]> pair in lazyLoadedWarnings)
                            allWarnings.AddRange(pair.Value);
                    }

                    return allWarnings.ToArray();

                case GetExchangeParameterMode.Initial:
                    return warnings.ToArray();
            }

            string[] loadedWarnings;
            if (lazyLoadedWarnings != null
                    && lazyLoadedWarnings.TryGetValue(mode, out loadedWarnings))
            {
                return loadedWarnings;
            }

            return Array.Empty<string>();
        }

        /// <summary>
        /// New containers of this kind start with modification enabled.
        /// </summary>
        protected override bool IsModificationEnabledDefaultValue
        {
            get { return true; }
        }

        internal override void ResolveValueReferences(Daldalio.Adaxes.Utils.ValueReferences.ResolveValueReferenceContext context,
            string targetObjectType, List<string> warningsArg)
        {
            // The base resolves first. Then each value entry except the two boolean ones resolves
            // its references under its display name from ExchangeParameterNames, adding any
            // warnings to warningsArg.
            base.ResolveValueReferences(context, targetObjectType, warningsArg);

            this.Parameters[AliasName].ResolveContainedValueReferences(context, ExchangeParameterNames.Alias, warningsArg);
            this.Parameters[SimpleDisplayNameName].ResolveContainedValueReferences(context, ExchangeParameterNames.SimpleDisplayName, warningsArg);
            this.Parameters[EmailAddressesName].ResolveContainedValueReferences(context, ExchangeParameterNames.EmailAddresses, warningsArg);
            this.Parameters[GrantSendOnBehalfToName].ResolveContainedValueReferences(context, ExchangeParameterNames.SendOnBehalfOf, warningsArg);
            this.Parameters[SendAsName].ResolveContainedValueReferences(context, ExchangeParameterNames.SendAs, warningsArg);
            this.Parameters[MailTipName].ResolveContainedValueReferences(context, ExchangeParameterNames.MailTip, warningsArg);
        }

        internal override ExchangeParameterContainerAdditionalData CreateEmptyAdditionalData()
        {
            // Supplies the additional-data type that LoadFromPropertyList and SaveToPropertyList
            // cast to.
            return new AdmExchangeMailParametersAdditionalData();
        }

        internal override void LoadFromPropertyList(PropertyListSerializationContext context,
            ExchangeParameterContainerAdditionalData additionalData)
        {
            base.LoadFromPropertyList(context, additionalData);

            // With no additional data, all fields keep their current values.
            if (additionalData != null)
            {
                AdmExchangeMailParametersAdditionalData mailParametersAdditionalData =
                    (AdmExchangeMailParametersAdditionalData)additionalData;
                exchangeVersion = mailParametersAdditionalData.ExchangeVersion;
                administrativeGroup = mailParametersAdditionalData.AdministrativeGroup;

                isEmailAddressPolicyEnabledSupported = mailParametersAdditionalData.IsEmailAddressPolicyEnabledSupported;
                setEmailAddressPolicyEnabledError = mailParametersAdditionalData.SetEmailAddressPolicyEnabledError;
                // Builds a fresh list instead of clearing the current one, because CopyFrom may
                // have made the current list shared with another instance. A missing Warnings
                // array yields an empty list.
                warnings = new List<string>();
                if (mailParametersAdditionalData.Warnings != null)
                    warnings.AddRange(mailParametersAdditionalData.Warnings);
            }
        }

        internal override void SaveToPropertyList(PropertyListSerializationContext context,
            bool saveModificationsOnly, ExchangeParameterContainerAdditionalData additionalData)
        {
            base.SaveToPropertyList(context, saveModificationsOnly, additionalData);
            context.PropertyList.MailParametersType = ParametersType;

            // There is no null check, so the caller must pass a non-null additional-data object
            // here, unlike on load.
            AdmExchangeMailParametersAdditionalData mailParametersAdditionalData =
                (AdmExchangeMailParametersAdditionalData)additionalData;
            mailParametersAdditionalData.ExchangeVersion = exchangeVersion;
            mailParametersAdditionalData.AdministrativeGroup = administrativeGroup;
            mailParametersAdditionalData.IsEmailAddressPolicyEnabledSupported = isEmailAddressPolicyEnabledSupported;
            mailParametersAdditionalData.SetEmailAddressPolicyEnabledError = setEmailAddressPolicyEnabledError;

            // Warnings stay null in the saved data when there are none. LoadFromPropertyList turns
            // that null back into an empty list.
            if (warnings.Count > 0)
                mailParametersAdditionalData.Warnings = warnings.ToArray();
        }

        #region Internal properties

        internal string AdministrativeGroupInternal
        {
            get { return administrativeGroup; }
            set { administrativeGroup = value; }
        }

        internal bool? IsEmailAddressPolicyEnabledSupportedInternal
        {
            get { return isEmailAddressPolicyEnabledSupported; }
            set { isEmailAddressPolicyEnabledSupported = value; }
        }

        internal string SetEmailAddressPolicyEnabledError
        {
            get { return setEmailAddressPolicyEnabledError; }
            set { setEmailAddressPolicyEnabledError = value; }
        }

        internal AdmExchangeCustomAttributes CustomAttributesInternal
        {
            get { return (AdmExchangeCustomAttributes)ParameterContainers[CustomAttributesName]; }
        }

        internal AdmExchangeProxyAddressModificationCollection EmailAddressesInternal
        {
            get { return ((ExchangeProxyAddressesParameter)Parameters[EmailAddressesName]).ValueInternal; }
            set { ((ExchangeProxyAddressesParameter)Parameters[EmailAddressesName]).ValueInternal = value; }
        }

        internal AdmObjectReferenceModificationCollection GrantSendOnBehalfToInternal
        {
            get { return ((AdmObjectReferencesValueParameter)Parameters[GrantSendOnBehalfToName]).ValueInternal; }
            set { ((AdmObjectReferencesValueParameter)Parameters[GrantSendOnBehalfToName]).ValueInternal = value; }
        }

        internal AdmObjectReferenceModificationCollection SendAsInternal
        {
            get { return ((AdmObjectReferencesValueParameter)Parameters[SendAsName]).ValueInternal; }
            set { ((AdmObjectReferencesValueParameter)Parameters[SendAsName]).ValueInternal = value; }
        }

        internal DirectoryComException GetSendAsException
        {
            get { return Parameters[SendAsName].GetValueException; }
            set { Parameters[SendAsName].GetValueException = value; }
        }

        internal AdmExchangeMailFlowSettings MailFlowSettingsInternal
        {
            get { return (AdmExchangeMailFlowSettings)ParameterContainers[MailFlowSettingsName]; }
        }

        /// <summary>
        /// The loader is also the lock object in LoadExchangeParameters. While it is null,
        /// EnsureParameterLoaded returns the stored entry without fetching.
        /// </summary>
        internal IExchangeParametersLoader Loader
        {
            get
            {
                return loader;
            }
            set
            {
                loader = value;

                AcceptExchangeParametersLoader(loader);
            }
        }

        #endregion

        /// <summary>
        /// Any value other than the four mapped types throws ArgumentOutOfRangeException.
        /// </summary>
        public static AdmExchangeMailParameters Create(ADM_EXCHANGE_MAILPARAMSTYPE_ENUM parametersType, ADM_EXCHANGE_VERSION version)
        {
            switch (parametersType)
            {
                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILBOX:
                    return new AdmExchangeMailboxParameters(version);

                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDCONTACT:
                    return new AdmExchangeMailContactParameters(version);

                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_MAILENABLEDGROUP:
                    return new AdmExchangeMailGroupParameters(version);

                case ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.ADM_EXCHANGE_MAILPARAMSTYPE_RESOURCEMAILBOX:
                    return new AdmExchangeResourceMailboxParameters(version);

                default:
                    throw new ArgumentOutOfRangeException(nameof(parametersType));
            }
        }

        protected override void CopyFrom(ExchangeParametersContainer source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // The base contents are always copied. The mail-specific fields follow only when the
            // source is also mail parameters.
            base.CopyFrom(source);

            if (!(source is AdmExchangeMailParameters admExchangeMailParameters))
                return;

            exchangeVersion = admExchangeMailParameters.ExchangeVersion;
            administrativeGroup = admExchangeMailParameters.AdministrativeGroup;
            isEmailAddressPolicyEnabledSupported = admExchangeMailParameters.isEmailAddressPolicyEnabledSupported;
            setEmailAddressPolicyEnabledError = admExchangeMailParameters.setEmailAddressPolicyEnabledError;
            // The warnings list is assigned by reference, so both instances then hold the same
            // list. The loader and the lazily loaded warnings are not copied.
            warnings = admExchangeMailParameters.warnings;
        }

        /// <summary>
        /// Returns true at the first UNKNOWN or exact match, and false for an empty array.
        /// </summary>
        protected static bool ContainsVersionOrUnknown(ADM_EXCHANGE_VERSION[] versions,
            ADM_EXCHANGE_VERSION requiredVersion)
        {
            if (versions == null)
                throw new ArgumentNullException(nameof(versions));

            foreach (ADM_EXCHANGE_VERSION version in versions)
            {
                if (version == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN)
                    return true;
                if (version == requiredVersion)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Relies on the numeric order of ADM_EXCHANGE_VERSION. Any UNKNOWN entry returns true at
        /// once, whatever requiredVersion is.
        /// </summary>
        internal static bool ContainsVersionOrLaterOrUnknown(ADM_EXCHANGE_VERSION[] versions,
            ADM_EXCHANGE_VERSION requiredVersion)
        {
            if (versions == null)
                throw new ArgumentNullException(nameof(versions));

            foreach (ADM_EXCHANGE_VERSION version in versions)
            {
                if (version == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_UNKNOWN)
                    return true;
                if (version >= requiredVersion)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the array is non-empty and every element equals requiredVersion. For
        /// example, [ONLINE, ONLINE] gives true, while [ONLINE, UNKNOWN] and [] give false.
        /// </summary>
        internal static bool ContainsVersionOnly(ADM_EXCHANGE_VERSION[] versions,
            ADM_EXCHANGE_VERSION requiredVersion)
        {
            if (versions == null)
                throw new ArgumentNullException(nameof(versions));

            if (versions.Length == 0)
                return false;

            foreach (ADM_EXCHANGE_VERSION version in versions)
            {
                if (version != requiredVersion)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// If the stored value has been initiated, or there is no loader, the stored entry is
        /// returned unchanged. Otherwise a full parameter set is fetched for the mode, and its
        /// entry of the same name replaces the stored one. An uninitiated value therefore costs a
        /// loader call on every access until an initiated entry is stored.
        /// </summary>
        internal ExchangeParameter EnsureParameterLoaded(string parameterName, GetExchangeParameterMode getParamMode)
        {
            ExchangeParameter param = GetParameterSafe(parameterName);
            if (param.IsValueInitiated())
                return param;

            if (loader == null)
                return param;

            AdmExchangeMailParameters loadedParams = LoadExchangeParameters(getParamMode);

            ExchangeParameter loadedParam;
            // If the fetched set lacks the name, the stored entry is kept and returned.
            if (!loadedParams.Parameters.TryGetValue(parameterName, out loadedParam))
                return param;

            Parameters[parameterName] = loadedParam;
            return loadedParam;
        }

        internal AdmExchangeMailParameters LoadExchangeParameters(GetExchangeParameterMode mode)
        {
            // The loader must be non-null, since lock on null throws. Locking on it keeps fetches
            // through the same loader from running at once.
            lock (loader)
            {
                AdmExchangeMailParameters result = loader.FetchParameters(mode);

                // A fetch that has warnings replaces any array stored earlier for the same mode. A
                // fetch without warnings leaves earlier entries in place.
                if (result.HasWarnings())
                {
                    if (lazyLoadedWarnings == null)
                        lazyLoadedWarnings = new Dictionary<GetExchangeParameterMode, string[]>();

                    lazyLoadedWarnings[mode] = result.warnings.ToArray();
                }

                return result;
            }
        }

        internal void AddWarnings(IEnumerable<string> warningsToAdd)
        {
            foreach (string warning in warningsToAdd)
            {
                // Skips null and empty strings and any text already held, using a linear Contains
                // on the list.
                if (!String.IsNullOrEmpty(warning) && !warnings.Contains(warning))
                    warnings.Add(warning);
            }
        }

        /// <summary>
        /// Dictionary keys shared by the constructor, the properties and the internal accessors.
        /// </summary>
        private const string AliasName = "Alias";
        private const string CustomAttributesName = "CustomAttributes";
        private const string SimpleDisplayNameName = "SimpleDisplayName";
        private const string EmailAddressPolicyEnabledName = "EmailAddressPolicyEnabled";
        private const string HiddenFromExchangeAddressListName = "HiddenFromExchangeAddressList";
        private const string EmailAddressesName = "EmailAddresses";
        private const string GrantSendOnBehalfToName = "GrantSendOnBehalfTo";
        private const string SendAsName = "SendAs";
        private const string MailTipName = "MailTip";
        private const string MailFlowSettingsName = "MailFlowSettings";

        private ADM_EXCHANGE_VERSION exchangeVersion;
        private string administrativeGroup;
        private IExchangeParametersLoader loader;
        private List<string> warnings = new List<string>();
        /// <summary>
        /// Null means the support is worked out from exchangeVersion in
        /// IsEmailAddressPolicyEnabledSupported.
        /// </summary>
        private bool? isEmailAddressPolicyEnabledSupported;
        private string setEmailAddressPolicyEnabledError;
        /// <summary>
        /// Not serialized, so it is null after deserialization. It is also null until a lazy fetch
        /// returns warnings.
        /// </summary>
        [NonSerialized]
        private Dictionary<GetExchangeParameterMode, string[]> lazyLoadedWarnings;
    }
}
