/*
 * Turns pending mailbox parameter changes into a list of Exchange PowerShell commands.
 * AddPSCommands drives the work: it lets the base add its commands, then fills one Set-Mailbox
 * property set that the parameter, delivery and several feature handlers all write into, and it
 * builds separate Set-CASMailbox, UM, device, archive, calendar, auto-reply and permission
 * commands. Settings a given API version cannot take mostly throw NotSupportedException, which
 * ends the whole save; a few are skipped or only produce warnings. The helpers share the
 * Operation, the ApiAdapter and a lazily cached mailbox type that blocks mailbox-only settings on
 * public folder mailboxes.
 */
namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    using System;
    using System.DirectoryServices;
    using System.Globalization;
    using System.Security.Principal;
    using Interop.Adsi;
    using Interop.Adsi.Exchange;
    using Interop;
    using Daldalio.Adaxes.Adsi.Exchange.Configuration;
    using Daldalio.Adaxes.Adsi.Exchange.Operations;
    using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
    using Daldalio.Adaxes.Adsi.Exceptions;
    using Daldalio.Adaxes.Adsi.Resources;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Resources;
    using AdsiStrings = Daldalio.Adaxes.Resources.AdsiStrings;

    /// <summary>
    /// Mailbox-specific persister: it supplies the get command, extends the delivery options
    /// handling of its base and assembles the mailbox command list, with version and public-folder
    /// checks before each mailbox-only setting is written.
    /// </summary>
    internal class AdmExchangeMailboxParametersPersister : AdmExchangeMailboxParametersPersisterBase
    {
        /// <summary>
        /// The two kinds this persister tells apart; a public folder mailbox gets the PublicFolder
        /// switch on Set-Mailbox and has its feature, calendar, auto-reply, rights and calendar
        /// permission changes rejected.
        /// </summary>
        private enum ExchangeMailboxType
        {
            UserMailbox,

            PublicFolderMailbox,
        }

        /// <summary>
        /// Cache for MailboxType; null until the first read, then fixed for the lifetime of this
        /// instance, so the object class is looked up at most once.
        /// </summary>
        private ExchangeMailboxType? mailboxType;

        public AdmExchangeMailboxParametersPersister(
            SetMailParametersOperation operation, IAdmObjectReferenceResolver objectReferenceResolver, IMailParametersExchangeApiAdapter apiAdapter)
            : base(operation, objectReferenceResolver, apiAdapter)
        {
        }

        /// <summary>
        /// Returns a new GetMailboxParametersCommand on each call; nothing is cached here.
        /// </summary>
        protected override IGetMailParametersCommandBase CreateGetRecipientCommand()
        {
            return new GetMailboxParametersCommand();
        }

        protected override void AddPSCommands(System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            // The base commands go in first; the two inserts at index 0 further down then move
            // Set-CASMailbox and finally Set-Mailbox ahead of them.
            base.AddPSCommands(psCommands);

            var cmd = new SetMailboxCommand();
            // MailboxType is resolved here on every save, so the object class is read and cached
            // before any public folder guard below needs it.
            if (MailboxType == ExchangeMailboxType.PublicFolderMailbox)
            {
                cmd.PublicFolder = true;
            }
            var setMailboxPropertySet = cmd.PropertySet;		// we need a real instance, not COW

            // Scalar parameters, policies and quotas are written into the Set-Mailbox set first;
            // later feature handlers write into this same instance too (UM extensions, retention
            // and litigation hold, archive names and quotas).
            SaveMailboxParameterModifications(setMailboxPropertySet);

            // Feature changes go both into this Set-Mailbox set and into a separate Set-CASMailbox
            // command, and some handlers append standalone commands such as device removals, wipes
            // or archive enables.
            SaveMailboxFeaturesModifications(setMailboxPropertySet, psCommands);

            // These four steps run in this order and work on the command list only; none of them
            // writes to the Set-Mailbox property set.
            SaveCalendarSettings(psCommands);
            SaveAutoReplyConfiguration(psCommands);
            SaveMailboxRights(psCommands);
            SaveCalendarPermissions(psCommands);

            // Checked only after every helper has run, so changes made by feature handlers alone
            // are enough to emit Set-Mailbox; with no change at all the command is dropped, even
            // when PublicFolder was set on it.
            if (cmd.PropertySet.ContainsModifications())
            {
                // Force is set only for 2013 and later API versions; older versions run the
                // command without it.
                if (ApiAdapter.ApiVersion >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
                {
                    cmd.Force = true;
                }

                // Inserted last at index 0, so Set-Mailbox ends up before every other command in
                // the list, including the Set-CASMailbox command inserted there earlier by the
                // feature step.
                psCommands.Insert(0, cmd);
            }
        }

        protected override void SaveDeliveryOptionsModifications(MailRecipientPropertySet propertySet)
        {
            // Captured before the base call; the same delivery options object is read again below
            // for the mailbox-only forwarding fields.
            var admExchangeDeliveryOptions = Operation.MailParameters.MailFlowSettingsInternal.DeliveryOptionsInternal;

            base.SaveDeliveryOptionsModifications(propertySet);

            // Only a MailboxPropertySet carries the forwarding and deliver-and-forward fields; any
            // other property set type gets just the base handling.
            var mailboxPropertySet = propertySet as MailboxPropertySet;
            if (mailboxPropertySet == null)
            {
                return;
            }

            if (admExchangeDeliveryOptions.ForwardingAddressModificationEnabled)
            {
                bool hasInternalSmtpAddress;
                // The converter reports through hasInternalSmtpAddress which form the reference
                // takes. The result fills exactly one of the two forwarding fields and the other
                // is set to null, so a forwarding target of the other kind is cleared in the same
                // command.
                var apiSpecificValue = ApiAdapter.ObjectReferenceConverter.ConvertObjectReferenceToForwardingAddressApiSpecificId(
                    admExchangeDeliveryOptions.ForwardingAddressInternal, out hasInternalSmtpAddress);
                if (hasInternalSmtpAddress)
                {
                    mailboxPropertySet.ForwardingAddress = null;
                    mailboxPropertySet.ForwardingSmtpAddress = apiSpecificValue;
                }
                else
                {
                    mailboxPropertySet.ForwardingAddress = apiSpecificValue;
                    mailboxPropertySet.ForwardingSmtpAddress = null;
                }
            }
            // Independent of the address change: this flag can be written without touching the
            // forwarding target, and the reverse.
            if (admExchangeDeliveryOptions.DeliverToMailboxAndForwardModificationEnabled)
            {
                mailboxPropertySet.DeliverToMailboxAndForward = admExchangeDeliveryOptions.DeliverToMailboxAndForward;
            }
        }

        private ExchangeMailboxType MailboxType
        {
            get
            {
                // The class name is read only on the first access; every later read returns the
                // cached value.
                if (!mailboxType.HasValue)
                {
                    string typeName = AdsiHelper.GetObjectClassName(Operation.PureRecipient);
                    // Compared ordinally and case-insensitively; any other class name, including a
                    // null one, counts as a user mailbox.
                    if (StringComparer.OrdinalIgnoreCase.Equals(typeName, "adm-PublicFolderMailbox"))
                    {
                        mailboxType = ExchangeMailboxType.PublicFolderMailbox;
                    }
                    else
                    {
                        mailboxType = ExchangeMailboxType.UserMailbox;
                    }
                }
                return mailboxType.Value;
            }
        }

        /// <summary>
        /// Writes into the Set-Mailbox property set passed by AddPSCommands; each block runs only
        /// when its own modification flag is on, so parameters nobody touched stay out of the
        /// command.
        /// </summary>
        private void SaveMailboxParameterModifications(MailboxPropertySet propertySet)
        {
            SaveMailRecipientParameterModifications(propertySet);

            // The cast assumes the operation carries mailbox parameters; any other parameter type
            // makes it throw InvalidCastException.
            var mailboxParameters = (AdmExchangeMailboxParameters)Operation.MailParameters;
            if (mailboxParameters.ManagedFolderMailboxPolicyModificationEnabled)
            {
                propertySet.ManagedFolderMailboxPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(
                    mailboxParameters.ManagedFolderMailboxPolicyInternal);
            }

            // The sharing, role assignment, address book and retention policies all need a 2010 or
            // later API; asking for any of them on an older version throws and ends the whole save
            // rather than skipping that one setting.
            if (mailboxParameters.SharingPolicyModificationEnabled)
            {
                if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
                {
                    throw new NotSupportedException(string.Format(
                        CultureInfo.CurrentCulture, AdsiStrings.ErrorParameterNotSupportedExchange2007Template, ExchangeParameterNames.FederatedSharingPolicy));
                }

                propertySet.SharingPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(
                    mailboxParameters.SharingPolicyInternal);
            }

            if (mailboxParameters.RoleAssignmentPolicyModificationEnabled)
            {
                if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
                {
                    throw new NotSupportedException(string.Format(
                        CultureInfo.CurrentCulture, AdsiStrings.ErrorParameterNotSupportedExchange2007Template, ExchangeParameterNames.RoleAssignmentPolicy));
                }

                propertySet.RoleAssignmentPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(
                    mailboxParameters.RoleAssignmentPolicyInternal);
            }

            if (mailboxParameters.AddressBookPolicyModificationEnabled)
            {
                if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
                {
                    throw new NotSupportedException(string.Format(
                        CultureInfo.CurrentCulture, AdsiStrings.ErrorParameterNotSupportedExchange2007Template, ExchangeParameterNames.AddressBookPolicy));
                }

                propertySet.AddressBookPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(
                    mailboxParameters.AddressBookPolicyInternal);
            }

            if (mailboxParameters.RetentionPolicyModificationEnabled)
            {
                if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
                {
                    throw new NotSupportedException(string.Format(
                        CultureInfo.CurrentCulture, AdsiStrings.ErrorParameterNotSupportedExchange2007Template, ExchangeParameterNames.RetentionPolicy));
                }

                propertySet.RetentionPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(
                    mailboxParameters.RetentionPolicyInternal);
            }

            // Quota settings are gated twice, first by the group flag and then by each value's own
            // flag; for example, when only the prohibit-send flag is on, only ProhibitSendQuota is
            // written and the other quota properties stay unset.
            if (mailboxParameters.StorageQuotasInternal.IsModificationEnabled)
            {
                if (mailboxParameters.StorageQuotasInternal.UseDatabaseQuotaDefaultsModificationEnabled)
                {
                    propertySet.UseDatabaseQuotaDefaults = mailboxParameters.StorageQuotasInternal.UseDatabaseQuotaDefaults;
                }
                if (mailboxParameters.StorageQuotasInternal.IssueWarningQuotaModificationEnabled)
                {
                    // Each quota value is passed through ConvertToByteQuantifiedSize before it is
                    // assigned, here and for the two send quotas below.
                    propertySet.IssueWarningQuota = ConvertToByteQuantifiedSize(mailboxParameters.StorageQuotasInternal.IssueWarningQuotaInternal);
                }
                if (mailboxParameters.StorageQuotasInternal.ProhibitSendQuotaModificationEnabled)
                {
                    propertySet.ProhibitSendQuota = ConvertToByteQuantifiedSize(mailboxParameters.StorageQuotasInternal.ProhibitSendQuotaInternal);
                }
                if (mailboxParameters.StorageQuotasInternal.ProhibitSendReceiveQuotaModificationEnabled)
                {
                    propertySet.ProhibitSendReceiveQuota = ConvertToByteQuantifiedSize(mailboxParameters.StorageQuotasInternal.ProhibitSendReceiveQuotaInternal);
                }
                // One flag controls two fields: UseDatabaseRetentionDefaults and
                // RetainDeletedItemsUntilBackup are always written together.
                if (mailboxParameters.StorageQuotasInternal.DeletedItemRetentionModificationEnabled)
                {
                    propertySet.UseDatabaseRetentionDefaults = mailboxParameters.StorageQuotasInternal.UseDatabaseRetentionDefaults;
                    propertySet.RetainDeletedItemsUntilBackup = mailboxParameters.StorageQuotasInternal.RetainDeletedItemsUntilBackup;
                }
                if (mailboxParameters.StorageQuotasInternal.RetainDeletedItemsForModificationEnabled)
                {
                    // A stored count of days becomes a TimeSpan, so 14 gives 14.00:00:00; a null
                    // count assigns null to the property instead of a zero span.
                    if (mailboxParameters.StorageQuotasInternal.RetainDeletedItemsForInternal != null)
                    {
                        propertySet.RetainDeletedItemsFor = TimeSpan.FromDays(mailboxParameters.StorageQuotasInternal.RetainDeletedItemsForInternal.Value);
                    }
                    else
                    {
                        propertySet.RetainDeletedItemsFor = null;
                    }
                }
            }
        }

        private void SaveMailboxFeaturesModifications(MailboxPropertySet mailboxPropertySet, System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            var mailboxParameters = (AdmExchangeMailboxParameters)Operation.MailParameters;
            // When the group flag is off, no feature is examined and no Set-CASMailbox command is
            // built.
            if (!mailboxParameters.MailboxFeaturesInternal.IsModificationEnabled)
            {
                return;
            }

            // The public folder check applies only when some feature really changed, so an enabled
            // but empty feature group still passes on a public folder mailbox.
            if (mailboxParameters.MailboxFeaturesInternal.ContainsModifications)
            {
                EnsureIsNotPublicFolderMailbox();
            }

            // Collects the OWA, ActiveSync, MAPI, POP3, IMAP and Outlook app changes; UM, archive
            // and hold changes go to the Set-Mailbox set instead.
            var setCasMailboxCmd = new SetCasMailboxCommand();

            foreach (AdmExchangeMailboxFeature feature in mailboxParameters.MailboxFeaturesInternal)
            {
                // Unchanged features are skipped before the type switch, so even the rejected
                // types such as OMA throw only when they carry modifications.
                if (!feature.ContainsModifications)
                {
                    continue;
                }

                switch (feature.FeatureType)
                {
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA:
                        var owaFeature = (AdmExchangeMailboxOwaFeature)feature;
                        SaveOwaFeatureModifications(owaFeature, setCasMailboxCmd.PropertySet);
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC:
                        var activeSyncFeature = (AdmExchangeMailboxActiveSyncFeature)feature;
                        SaveActiveSyncFeatureModifications(activeSyncFeature, setCasMailboxCmd.PropertySet, psCommands);
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING:
                        var umFeature = (AdmExchangeMailboxUnifiedMessagingFeature)feature;
                        SaveUMFeatureModifications(umFeature, mailboxPropertySet, psCommands);
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI:
                        SaveMapiFeatureModifications((AdmExchangeMailboxMapiFeature)feature, setCasMailboxCmd.PropertySet);
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3:
                        SavePop3FeatureModifications((AdmExchangeMailboxPop3Feature)feature, setCasMailboxCmd.PropertySet);
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP:
                        SaveImapFeatureModifications((AdmExchangeMailboxImapFeature)feature, setCasMailboxCmd.PropertySet);
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE:
                        // The archive feature is looked up in the collection by its type instead
                        // of being taken from the loop variable.
                        var archiveFeature = (AdmExchangeMailboxArchiveFeature)mailboxParameters.MailboxFeaturesInternal[ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE];
                        SaveArchiveFeatureModifications(archiveFeature, mailboxPropertySet, psCommands);
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA:
                        // OMA, UIS and UDN changes are refused outright with a feature-specific
                        // message, ending the save.
                        throw new NotSupportedException(string.Format(
                            CultureInfo.CurrentCulture, AdsiStrings.ErrorFeatureNotSupportedTemplate, ActionNameTemplates.OmaFeature));
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS:
                        throw new NotSupportedException(string.Format(
                            CultureInfo.CurrentCulture, AdsiStrings.ErrorFeatureNotSupportedTemplate, ActionNameTemplates.UisFeatureName));
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN:
                        throw new NotSupportedException(string.Format(
                            CultureInfo.CurrentCulture, AdsiStrings.ErrorFeatureNotSupportedTemplate, ActionNameTemplates.UdnFeatureName));
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP:
                        SaveOutlookAppFeatureModifications(feature, setCasMailboxCmd.PropertySet);
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD:
                        SaveRetentionHoldFeatureModifications((AdmExchangeMailboxRetentionHoldFeature)feature, mailboxPropertySet);
                        break;
                    case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD:
                        var lhFeature = (AdmExchangeMailboxLitigationHoldFeature)feature;
                        SaveLitigationHoldFeatureModifications(lhFeature, mailboxPropertySet);
                        break;
                    // Any feature type not listed throws a bare NotSupportedException, which also
                    // ends the save.
                    default:
                        throw new NotSupportedException();
                }
            }

            // Inserted at index 0 only after every feature has been processed; AddPSCommands later
            // inserts Set-Mailbox ahead of it, and commands appended inside the loop stay after
            // both.
            if (setCasMailboxCmd.PropertySet.ContainsModifications())
            {
                psCommands.Insert(0, setCasMailboxCmd);
            }
        }

        private void SaveOwaFeatureModifications(AdmExchangeMailboxOwaFeature owaFeature, CasMailboxPropertySet casMailboxPropertySet)
        {
            // Turning OWA on or off writes OwaEnabled independently of the policy change below.
            if (owaFeature.EnabledModificationEnabled)
            {
                casMailboxPropertySet.OwaEnabled = owaFeature.Enabled;
            }
            // The policy is written only when both the parameters flag and the policy flag are on;
            // a policy change on an API older than 2010 throws.
            if (owaFeature.ParametersModificationsEnabled && owaFeature.PolicyModificationEnabled)
            {
                if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
                {
                    throw new NotSupportedException(string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorParameterNotSupportedExchange2007Template, ExchangeParameterNames.OwaMailboxPolicy));
                }
                casMailboxPropertySet.OwaMailboxPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(owaFeature.PolicyInternal);
            }
        }

        private void SaveActiveSyncFeatureModifications(
            AdmExchangeMailboxActiveSyncFeature activeSyncFeature, CasMailboxPropertySet casMailboxPropertySet, System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            // The enabled flag and the policy go into the Set-CASMailbox set, while device changes
            // may append their own commands.
            if (activeSyncFeature.EnabledModificationEnabled)
            {
                casMailboxPropertySet.ActiveSyncEnabled = activeSyncFeature.Enabled;
            }
            if (activeSyncFeature.ParametersModificationsEnabled)
            {
                if (activeSyncFeature.PolicyModificationEnabled)
                {
                    casMailboxPropertySet.ActiveSyncMailboxPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(activeSyncFeature.PolicyInternal);
                }

                // Device changes are examined only under the parameters flag; a null device
                // collection means there is nothing to do, and devices that report no
                // modifications are skipped.
                var mobileDevices = activeSyncFeature.MobileDevicesInternal;
                if (mobileDevices != null)
                {
                    foreach (AdmExchangeMobileDevice mobileDevice in mobileDevices)
                    {
                        if (mobileDevice.HasModifications())
                        {
                            SaveMobileDeviceModifications(mobileDevice, casMailboxPropertySet, psCommands);
                        }
                    }
                }
            }
        }

        private void SaveMobileDeviceModifications(
            AdmExchangeMobileDevice mobileDevice, CasMailboxPropertySet casMailboxPropertySet, System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            // A device marked for deletion gets only a Remove-MobileDevice command; its access
            // state and wipe changes are not processed.
            if (mobileDevice.IsWaitingForDeletion)
            {
                // The constructor argument is true only for an exact 2010 API version; every other
                // version, older or newer, passes false.
                var removeMobileDeviceCommand = new RemoveMobileDeviceCommand(ApiAdapter.ApiVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010);

                removeMobileDeviceCommand.Identity = mobileDevice.Identity;

                psCommands.Add(removeMobileDeviceCommand);
                return;
            }

            // only one of these commands can be called at a time (during a modification batch save)
            if (mobileDevice.DeviceAccessState != mobileDevice.DeviceAccessStateLastCommitted)
            {
                // Allowing a device adds its ID to the allowed list and removes it from the
                // blocked list, and blocking does the reverse, so one ID is never requested in
                // both lists. A changed state that is neither allowed nor blocked throws.
                switch (mobileDevice.DeviceAccessState)
                {
                    case ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_ALLOWED:
                        casMailboxPropertySet.AddActiveSyncAllowedDeviceID(mobileDevice.DeviceId);
                        casMailboxPropertySet.RemoveActiveSyncBlockedDeviceID(mobileDevice.DeviceId);
                        break;
                    case ADM_MOBILE_DEVICE_ACCESS_STATE_ENUM.ADM_MOBILE_DEVICE_ACCESS_STATE_BLOCKED:
                        casMailboxPropertySet.AddActiveSyncBlockedDeviceID(mobileDevice.DeviceId);
                        casMailboxPropertySet.RemoveActiveSyncAllowedDeviceID(mobileDevice.DeviceId);
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            // only one of these commands can be called at a time (during a modification batch save)
            if (mobileDevice.WipeStatus != mobileDevice.WipeStatusLastCommitted)
            {
                // One Clear-MobileDevice command per changed wipe status, with its switches chosen
                // by the new status; as with removal, the constructor flag is true only for
                // exactly 2010.
                var clearCmd = new ClearMobileDeviceCommand(ApiAdapter.ApiVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010);
                clearCmd.Identity = mobileDevice.Identity;

                switch (mobileDevice.WipeStatus)
                {
                    case ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_OK:
                        // A return to OK is sent as a cancel of the pending wipe, not as a new
                        // wipe.
                        clearCmd.Cancel = true;
                        break;
                    case ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_ACCOUNTWIPEPENDING:
                        // An account-only wipe needs API 2016 or later; on older versions it
                        // throws instead of falling back to a full device wipe.
                        if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016)
                        {
                            throw new NotSupportedException(AdsiStrings.ErrorAccountOnlyRemoteWipeNotSupported);
                        }
                        else
                        {
                            clearCmd.AccountOnly = true;
                        }
                        break;
                    case ADM_MOBILE_DEVICE_WIPE_STATUS_ENUM.ADM_MOBILE_DEVICE_WIPE_STATUS_WIPEPENDING:
                        // no additional parameters for the command
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // Appended, so it follows every command already in the list, including removals
                // and wipes of devices handled earlier.
                psCommands.Add(clearCmd);
            }
        }

        private void SaveUMFeatureModifications(
            AdmExchangeMailboxUnifiedMessagingFeature umFeature, MailboxPropertySet mailboxPropertySet, System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            // UM changes are refused for any API version ordered above 2016, before any of the
            // feature's flags are read.
            if (ApiAdapter.ApiVersion > ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2016)
            {
                throw new NotSupportedException(string.Format(
                    CultureInfo.CurrentCulture, AdsiStrings.ErrorFeatureNotSupportedTemplate, ActionNameTemplates.UMFeatureName));
            }

            if (umFeature.EnabledModificationEnabled)
            {
                // Enabling may produce no command: SaveUMFeatureEnableModification returns null
                // when no enable parameters were given and UM is already on.
                if (umFeature.Enabled)
                {
                    var enableMailboxCmd = SaveUMFeatureEnableModification(umFeature);
                    if (enableMailboxCmd != null)
                    {
                        psCommands.Add(enableMailboxCmd);
                    }
                }
                else
                {
                    // Disable-UMMailbox is sent only if the recipient's current flags show UM as
                    // on, so disabling an already disabled mailbox adds nothing.
                    if (IsUMFeatureCurrentlyEnabled())
                    {
                        var disableMailboxCmd = new DisableUMMailboxCommand();

                        psCommands.Add(disableMailboxCmd);
                    }
                }
            }

            if (umFeature.ParametersModificationsEnabled)
            {
                // A PIN reset command is always added when requested; with null reset parameters
                // it carries neither a PIN nor PinExpired, and with automatic generation only
                // PinExpired is set.
                if (umFeature.PinResetEnabled)
                {
                    var pinResetParams = umFeature.PinResetParametersInternal;

                    var pinResetCmd = new SetUMMailboxPinCommand();
                    if (pinResetParams != null)
                    {
                        if (!pinResetParams.GeneratePinAutomatically)
                        {
                            pinResetCmd.Pin = pinResetParams.Pin;
                        }

                        pinResetCmd.PinExpired = pinResetParams.PinExpired;
                    }

                    psCommands.Add(pinResetCmd);
                }

                // Collects UM policy and option changes; it is added to the list only if at least
                // one of them was set below.
                var setUMMailboxCmd = new SetUMMailboxCommand();

                if (umFeature.PolicyModificationEnabled)
                {
                    setUMMailboxCmd.PropertySet.UMMailboxPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(umFeature.PolicyInternal);
                }
                if (umFeature.OperatorNumberModificationEnabled)
                {
                    setUMMailboxCmd.PropertySet.OperatorNumber = umFeature.OperatorNumber;
                }
                // Extension changes are applied to the mailbox's e-mail address list, so they
                // change EmailAddresses in the Set-Mailbox set and not the UM command; the
                // combined result replaces that list as strings produced by ToString.
                if (umFeature.ExtensionsModificationEnabled)
                {
                    // The applier gets a delegate that reads the recipient's proxy addresses
                    // together with whatever EmailAddresses value the Set-Mailbox set holds at
                    // this point.
                    var modificationApplier = new UMExtensionModificationApplier(
                        // this will lazily fetch the latest state if not loaded through UMExtensionModificationApplier's constructor,
                        // avoiding discrepancy between these values and what gets resolved internally during the modification application
                        new ProxyAddressesProvider(Recipient).GetValues, mailboxPropertySet.EmailAddresses);
                    // apply modifications
                    var combinedValues = modificationApplier.ApplyModificationsToEmailAddresses(umFeature.ExtensionsInternal);
                    mailboxPropertySet.EmailAddresses = Array.ConvertAll(combinedValues, x => x.ToString());
                }
                if (umFeature.AutomaticSpeechRecognitionEnabledModificationEnabled)
                {
                    setUMMailboxCmd.PropertySet.AutomaticSpeechRecognitionEnabled = umFeature.AutomaticSpeechRecognitionEnabled;
                }
                if (umFeature.AllowUMCallsFromNonUsersFlagModificationEnabled)
                {
                    setUMMailboxCmd.PropertySet.AllowUMCallsFromNonUsers = umFeature.AllowUMCallsFromNonUsersFlag;
                }
                if (umFeature.FaxEnabledModificationEnabled)
                {
                    setUMMailboxCmd.PropertySet.FaxEnabled = umFeature.FaxEnabled;
                }
                if (umFeature.AnonymousCallersCanLeaveMessagesModificationEnabled)
                {
                    setUMMailboxCmd.PropertySet.AnonymousCallersCanLeaveMessages = umFeature.AnonymousCallersCanLeaveMessages;
                }
                // On APIs older than 2010 a requested change to call answering rules is dropped
                // without error instead of throwing.
                if (ApiAdapter.ApiVersion >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010 && umFeature.CallAnsweringRulesEnabledModificationEnabled)
                {
                    setUMMailboxCmd.PropertySet.CallAnsweringRulesEnabled = umFeature.CallAnsweringRulesEnabled;
                }

                if (setUMMailboxCmd.PropertySet.ContainsModifications())
                {
                    psCommands.Add(setUMMailboxCmd);
                }
            }
        }

        /// <summary>
        /// Reads msExchUMEnabledFlags from the recipient and tests only its lowest bit; all other
        /// bits are ignored.
        /// </summary>
        private bool IsUMFeatureCurrentlyEnabled()
        {
            return ((AdsiHelper.GetAttributeValue<int>(Operation.PureRecipient, "msExchUMEnabledFlags", 0, false) & 1) != 0);
        }

        private EnableUMMailboxCommand SaveUMFeatureEnableModification(AdmExchangeMailboxUnifiedMessagingFeature umFeature)
        {
            var enableParameters = (AdmExchangeEnableUMMailboxParams)umFeature.EnableParameters;
            // Without enable parameters the outcome depends on the mailbox's current UM state.
            if (enableParameters == null)
            {
                if (IsUMFeatureCurrentlyEnabled())
                {
                    // treat this case as if all the properties are the same,
                    // causing no commands to be executed
                    return null;
                }

                // Missing parameters on a mailbox where UM is off throw a DirectoryComException
                // whose HRESULT is built from a Win32 code.
                throw new DirectoryComException(AdsiStrings.ErrorNotParamsForEnableUMFeature, ComHresult.FromWin32(8245));
            }

            var command = new EnableUMMailboxCommand();
            // The policy is set unconditionally, before the extension is chosen;
            // GenerateUMExtension reads the same PolicyInternal to size an automatic extension.
            command.UMMailboxPolicy = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(enableParameters.PolicyInternal);

            string extension;
            // Either an automatically generated extension or the one entered by hand; the
            // generator itself falls back to the hand-entered value when it cannot produce one.
            if (enableParameters.ExtensionAutoGenerationEnabled)
            {
                extension = GenerateUMExtension(enableParameters);
            }
            else
            {
                extension = enableParameters.Extension;
            }
            // A null or empty extension leaves Extensions unset rather than sending an empty
            // array.
            if (!string.IsNullOrEmpty(extension))
            {
                command.Extensions = new string[] { extension };
            }

            if (!string.IsNullOrEmpty(enableParameters.Pin))
            {
                command.Pin = enableParameters.Pin;
            }
            // PinExpired is always sent, while the PIN itself is sent only when it is non-empty.
            command.PinExpired = enableParameters.PinExpired;

            // SipResourceIdentifier takes precedence; the E.164 address is used only when the SIP
            // value is empty, and with both empty the property stays unset.
            if (!string.IsNullOrEmpty(enableParameters.SipResourceIdentifier))
            {
                command.SipResourceIdentifier = enableParameters.SipResourceIdentifier;
            }
            else if (!string.IsNullOrEmpty(enableParameters.E164Address))
            {
                command.SipResourceIdentifier = enableParameters.E164Address;
            }

            return command;
        }

        private string GenerateUMExtension(AdmExchangeEnableUMMailboxParams enableParams)
        {
            // Every failure path returns the hand-entered Extension: a null policy, a policy not
            // found in the organization, an object that is not a UM mailbox policy, an exception
            // from generation, or an empty generated value.
            if (enableParams.PolicyInternal == null)
            {
                return enableParams.Extension;
            }

            ExchangeConfigurationObject policyObj;
            if (!Operation.ExchangeOrganization.TryGetObject(enableParams.PolicyInternal, out policyObj))
            {
                return enableParams.Extension;
            }

            var policy = policyObj as UMMailboxPolicy;
            if (policy == null)
            {
                return enableParams.Extension;
            }

            string s;
            try
            {
                // Generation is driven by the recipient object and the digit count of the policy's
                // dial plan.
                s = enableParams.GenerateDefaultExtension(
                    Operation.PureRecipient,
                    policy.DialPlan.NumberOfDigitsInExtension);
            }
            catch (Exception)
            {
                // Every exception is caught and turned into the fallback, so a generation error
                // never ends the save.
                return enableParams.Extension;
            }

            if (string.IsNullOrEmpty(s))
            {
                return enableParams.Extension;
            }

            return s;
        }

        /// <summary>
        /// Only the MAPI on/off flag is handled; nothing else on this feature is read.
        /// </summary>
        private static void SaveMapiFeatureModifications(AdmExchangeMailboxMapiFeature mapiFeature, CasMailboxPropertySet casMailboxPropertySet)
        {
            if (mapiFeature.EnabledModificationEnabled)
            {
                casMailboxPropertySet.MapiEnabled = mapiFeature.Enabled;
            }
        }

        /// <summary>
        /// A legacy parameter change throws after the other POP3 fields were assigned, but the
        /// exception leaves AddPSCommands before the Set-CASMailbox command is inserted, so those
        /// values are not sent.
        /// </summary>
        private static void SavePop3FeatureModifications(AdmExchangeMailboxPop3Feature pop3Feature, CasMailboxPropertySet casMailboxPropertySet)
        {
            if (pop3Feature.EnabledModificationEnabled)
            {
                casMailboxPropertySet.PopEnabled = pop3Feature.Enabled;
            }
            if (pop3Feature.ParametersModificationsEnabled)
            {
                if (pop3Feature.UseProtocolDefaultModificationEnabled)
                {
                    casMailboxPropertySet.PopUseProtocolDefaults = pop3Feature.UseProtocolDefault;
                }
                if (pop3Feature.MessagesRetrievalMimeFormatModificationEnabled)
                {
                    casMailboxPropertySet.PopMessagesRetrievalMimeFormat = pop3Feature.MessagesRetrievalMimeFormat;
                }
                if (pop3Feature.LegacyParametersModificationEnabled)
                {
                    throw new NotSupportedException(string.Format(
                        CultureInfo.CurrentCulture, AdsiStrings.ErrorModifyLegacyParamsTemplate, "POP3"));
                }
            }
        }

        /// <summary>
        /// Mirrors the POP3 handler with the IMAP fields; a legacy parameter change throws with
        /// IMAP as the protocol name.
        /// </summary>
        private static void SaveImapFeatureModifications(AdmExchangeMailboxImapFeature imapFeature, CasMailboxPropertySet casMailboxPropertySet)
        {
            if (imapFeature.EnabledModificationEnabled)
            {
                casMailboxPropertySet.ImapEnabled = imapFeature.Enabled;
            }
            if (imapFeature.ParametersModificationsEnabled)
            {
                if (imapFeature.UseProtocolDefaultModificationEnabled)
                {
                    casMailboxPropertySet.ImapUseProtocolDefaults = imapFeature.UseProtocolDefault;
                }
                if (imapFeature.MessagesRetrievalMimeFormatModificationEnabled)
                {
                    casMailboxPropertySet.ImapMessagesRetrievalMimeFormat = imapFeature.MessagesRetrievalMimeFormat;
                }
                if (imapFeature.LegacyParametersModificationEnabled)
                {
                    throw new NotSupportedException(string.Format(
                        CultureInfo.CurrentCulture, AdsiStrings.ErrorModifyLegacyParamsTemplate, "IMAP"));
                }
            }
        }

        private void SaveOutlookAppFeatureModifications(AdmExchangeMailboxFeature feature, CasMailboxPropertySet propertySet)
        {
            // The version check runs before the enabled flag is read, so any changed Outlook app
            // feature on an API older than 2013 throws; the flag itself is written to
            // OwaForDevicesEnabled.
            if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
            {
                throw new NotSupportedException(string.Format(
                    CultureInfo.CurrentCulture, AdsiStrings.ErrorFeatureNotSupportedTemplate, ActionNameTemplates.ExchangeOutlookAppFeatureName));
            }

            if (feature.EnabledModificationEnabled)
            {
                propertySet.OwaForDevicesEnabled = feature.Enabled;
            }
        }

        private static void SaveRetentionHoldFeatureModifications(
            AdmExchangeMailboxRetentionHoldFeature retentionHoldFeature, MailboxPropertySet mailboxPropertySet)
        {
            if (retentionHoldFeature.EnabledModificationEnabled)
            {
                // The enable step writes the flag and, when enabling with parameters, the dates
                // given there; a null or DateTime.MinValue date counts as absent and is left
                // unset.
                mailboxPropertySet.RetentionHoldEnabled = retentionHoldFeature.Enabled;

                if (retentionHoldFeature.Enabled && retentionHoldFeature.EnableParameters != null)
                {
                    var abbProps = (AdmExchangeEnableRetentionHoldParams)retentionHoldFeature.EnableParameters;
                    if (abbProps.StartDate != null && (DateTime)abbProps.StartDate != DateTime.MinValue)
                    {
                        mailboxPropertySet.StartDateForRetentionHold = (DateTime)abbProps.StartDate;
                    }
                    if (abbProps.EndDate != null && (DateTime)abbProps.EndDate != DateTime.MinValue)
                    {
                        mailboxPropertySet.EndDateForRetentionHold = (DateTime)abbProps.EndDate;
                    }
                }
            }

            // Runs after the enable step and may overwrite its dates; here a null or MinValue date
            // clears the property to null. For example, enable parameters with a start date plus a
            // start-date change of MinValue leave StartDateForRetentionHold null.
            if (retentionHoldFeature.ParametersModificationsEnabled)
            {
                if (retentionHoldFeature.StartDateModificationEnabled)
                {
                    if (retentionHoldFeature.StartDate != null && (DateTime)retentionHoldFeature.StartDate != DateTime.MinValue)
                    {
                        mailboxPropertySet.StartDateForRetentionHold = (DateTime)retentionHoldFeature.StartDate;
                    }
                    else
                    {
                        mailboxPropertySet.StartDateForRetentionHold = null;
                    }
                }
                if (retentionHoldFeature.EndDateModificationEnabled)
                {
                    if (retentionHoldFeature.EndDate != null && (DateTime)retentionHoldFeature.EndDate != DateTime.MinValue)
                    {
                        mailboxPropertySet.EndDateForRetentionHold = (DateTime)retentionHoldFeature.EndDate;
                    }
                    else
                    {
                        mailboxPropertySet.EndDateForRetentionHold = null;
                    }
                }
            }
        }

        private void SaveLitigationHoldFeatureModifications(
            AdmExchangeMailboxLitigationHoldFeature litigationHoldFeature, MailboxPropertySet mailboxPropertySet)
        {
            // Litigation hold needs 2010 or later no matter which of its flags are set.
            if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
            {
                throw new NotSupportedException(string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorExchangeFeatureNotSupportedSnapinTemplate, ActionNameTemplates.LitigationHoldFeatureName));
            }

            if (litigationHoldFeature.EnabledModificationEnabled)
            {
                mailboxPropertySet.LitigationHoldEnabled = litigationHoldFeature.Enabled;

                // Enable parameters fill URL and comment only when they are non-empty, so enabling
                // never clears them; a duration of 0 means no duration, and any other value needs
                // 2013 or later.
                if (litigationHoldFeature.Enabled && litigationHoldFeature.EnableParameters != null)
                {
                    var lhParams = (AdmExchangeEnableLitigationHoldParams)litigationHoldFeature.EnableParameters;

                    if (!string.IsNullOrEmpty(lhParams.Url))
                    {
                        mailboxPropertySet.RetentionUrl = lhParams.Url;
                    }

                    if (!string.IsNullOrEmpty(lhParams.Comment))
                    {
                        mailboxPropertySet.RetentionComment = lhParams.Comment;
                    }

                    if (lhParams.DurationDays != 0)
                    {
                        if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
                        {
                            throw new NotSupportedException(AdsiStrings.ErrorLitigationHoldDurationNotSupported);
                        }

                        mailboxPropertySet.LitigationHoldDuration = lhParams.DurationDays;
                    }
                }
            }

            // Unlike the enable step, an empty comment or URL here clears the property to null;
            // this block runs second, so its values win over those from the enable parameters.
            if (litigationHoldFeature.ParametersModificationsEnabled)
            {
                if (litigationHoldFeature.CommentModificationEnabled)
                {
                    if (string.IsNullOrEmpty(litigationHoldFeature.Comment))
                    {
                        mailboxPropertySet.RetentionComment = null;
                    }
                    else
                    {
                        mailboxPropertySet.RetentionComment = litigationHoldFeature.Comment;
                    }
                }

                if (litigationHoldFeature.UrlModificationEnabled)
                {
                    if (string.IsNullOrEmpty(litigationHoldFeature.Url))
                    {
                        mailboxPropertySet.RetentionUrl = null;
                    }
                    else
                    {
                        mailboxPropertySet.RetentionUrl = litigationHoldFeature.Url;
                    }
                }

                // A duration change is written as given, zero included, but only on 2013 or later;
                // older versions throw.
                if (litigationHoldFeature.DurationDaysModificationEnabled)
                {
                    if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
                    {
                        throw new NotSupportedException(AdsiStrings.ErrorLitigationHoldDurationNotSupported);
                    }

                    mailboxPropertySet.LitigationHoldDuration = litigationHoldFeature.DurationDays;
                }
            }
        }

        private void SaveArchiveFeatureModifications(
            AdmExchangeMailboxArchiveFeature archiveFeature, MailboxPropertySet mailboxPropertySet, System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            // Archive changes need 2010 or later, checked before any flag is read.
            if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
            {
                throw new NotSupportedException(string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorExchangeFeatureNotSupportedSnapinTemplate, ActionNameTemplates.ArchiveFeature));
            }

            if (archiveFeature.EnabledModificationEnabled)
            {
                // Enabling adds Enable-Mailbox with the Archive switch, and ArchiveDatabase only
                // when enable parameters exist; disabling adds Disable-Mailbox with Archive
                // without checking whether an archive exists.
                if (archiveFeature.Enabled)
                {
                    var enableMailboxCmd = new EnableMailboxCommand();
                    enableMailboxCmd.Archive = true;

                    if (archiveFeature.EnableParameters != null)
                    {
                        var archiveParams = (AdmExchangeEnableArchiveMailboxParams)archiveFeature.EnableParameters;
                        enableMailboxCmd.ArchiveDatabase = ApiAdapter.ObjectReferenceConverter.ConvertToApiSpecificObjectId(archiveParams.DatabaseInternal);
                    }

                    psCommands.Add(enableMailboxCmd);
                }
                else
                {
                    var disableMailboxCmd = new DisableMailboxCommand();
                    disableMailboxCmd.Archive = true;

                    psCommands.Add(disableMailboxCmd);
                }
            }

            if (archiveFeature.ParametersModificationsEnabled)
            {
                if (archiveFeature.ArchiveNameModificationEnabled)
                {
                    // The single archive name is wrapped in a one-element array for ArchiveNames.
                    mailboxPropertySet.ArchiveNames = new string[] { archiveFeature.ArchiveName };
                }
                if (archiveFeature.ArchiveQuotaModificationEnabled)
                {
                    mailboxPropertySet.ArchiveQuota = ConvertToByteQuantifiedSize(archiveFeature.ArchiveQuotaInternal);
                }
                if (archiveFeature.ArchiveWarningQuotaModificationEnabled)
                {
                    mailboxPropertySet.ArchiveWarningQuota = ConvertToByteQuantifiedSize(archiveFeature.ArchiveWarningQuotaInternal);
                }
            }
        }

        private void SaveCalendarSettings(System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            var mailboxParameters = (AdmExchangeMailboxParameters)Operation.MailParameters;

            if (!mailboxParameters.CalendarSettingsModificationEnabled)
            {
                return;
            }

            // The public folder check runs only once the modification flag is confirmed, so an
            // untouched setting never throws here.
            EnsureIsNotPublicFolderMailbox();

            var calSettings = mailboxParameters.CalendarSettingsInternal;

            // A null settings object is replaced by a default-constructed one, so all five
            // properties are still written with that type's default values.
            if (calSettings == null)
            {
                calSettings = new AdmExchangeMailboxCalendarSettings();
            }

            CalendarConfigurationPropertySet calendarConfigurationPropertySet;
            // Only an exact 2007 API uses Set-MailboxCalendarSettings; every other version uses
            // Set-CalendarProcessing, and both expose the same calendar configuration property set
            // type.
            if (ApiAdapter.ApiVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007)
            {
                var cmd = new SetMailboxCalendarSettingsCommand();
                calendarConfigurationPropertySet = cmd.PropertySet;  // not a COW instance

                psCommands.Add(cmd);
            }
            else
            {
                var cmd = new SetCalendarProcessingCommand();
                calendarConfigurationPropertySet = cmd.PropertySet;  // not a COW instance

                psCommands.Add(cmd);
            }

            // All five settings are assigned unconditionally, so the command always carries the
            // full set; AutomateProcessing is converted by a plain enum cast.
            calendarConfigurationPropertySet.AddNewRequestsTentatively = calSettings.AddNewRequestsTentatively;
            calendarConfigurationPropertySet.AutomateProcessing = (CalendarProcessingFlags)calSettings.AutomateProcessing;
            calendarConfigurationPropertySet.ProcessExternalMeetingMessages = calSettings.ProcessExternalMeetingMessages;
            calendarConfigurationPropertySet.RemoveForwardedMeetingNotifications = calSettings.RemoveForwardedMeetingNotifications;
            calendarConfigurationPropertySet.RemoveOldMeetingMessages = calSettings.RemoveOldMeetingMessages;
        }

        private void SaveAutoReplyConfiguration(System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            // On APIs older than 2010 auto-reply changes are ignored without error, unlike most
            // version checks in this class, which throw.
            if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010)
            {
                return;
            }

            var mailboxParameters = (AdmExchangeMailboxParameters)Operation.MailParameters;

            if (!mailboxParameters.AutoReplyConfigurationModificationEnabled)
            {
                return;
            }

            EnsureIsNotPublicFolderMailbox();

            var autoReplyConfiguration = mailboxParameters.AutoReplyConfigurationInternal;

            if (autoReplyConfiguration == null)
            {
                // As with calendar settings, a null configuration is replaced by a
                // default-constructed one and still produces a command.
                autoReplyConfiguration = new AdmExchangeMailboxAutoReplyConfiguration();
            }

            var cmd = new SetMailboxAutoReplyConfigurationCommand();
            // Added to the list first and filled afterwards through its property set.
            psCommands.Add(cmd);

            cmd.PropertySet.AutoReplyState = (OofState)autoReplyConfiguration.AutoReplyState;

            // A disabled state sends only AutoReplyState; messages, audience and times are not
            // written.
            if (autoReplyConfiguration.AutoReplyState == ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_DISABLED)
            {
                return;
            }

            cmd.PropertySet.InternalMessage = autoReplyConfiguration.InternalMessage;
            cmd.PropertySet.ExternalAudience = (ExternalAudience)autoReplyConfiguration.ExternalAudience;
            // The external message is sent only when the external audience is not None.
            if (autoReplyConfiguration.ExternalAudience != ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM.ADM_EXCHANGE_EXTERNALAUDIENCETYPE_NONE)
            {
                cmd.PropertySet.ExternalMessage = autoReplyConfiguration.ExternalMessage;
            }

            // Times and meeting options apply only to the scheduled state, so an enabled but
            // unscheduled reply sends just messages and audience; a null or MinValue time is sent
            // as null.
            if (autoReplyConfiguration.AutoReplyState == ADM_EXCHANGE_OOFSTATETYPE_ENUM.ADM_EXCHANGE_OOFSTATETYPE_SCHEDULED)
            {
                if (autoReplyConfiguration.StartTime != null && (DateTime)autoReplyConfiguration.StartTime != DateTime.MinValue)
                {
                    cmd.PropertySet.StartTime = (DateTime)autoReplyConfiguration.StartTime;
                }
                else
                {
                    cmd.PropertySet.StartTime = null;
                }

                if (autoReplyConfiguration.EndTime != null && (DateTime)autoReplyConfiguration.EndTime != DateTime.MinValue)
                {
                    cmd.PropertySet.EndTime = (DateTime)autoReplyConfiguration.EndTime;
                }
                else
                {
                    cmd.PropertySet.EndTime = null;
                }

                // Auto-decline, meeting cancellation and calendar blocking all need 2019 or later;
                // on older versions each requested option adds a warning to the operation instead
                // of throwing, and the save goes on.
                bool autoDeclineNewRequestsSupported = ApiAdapter.ApiVersion >= ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2019;

                if (autoDeclineNewRequestsSupported)
                {
                    cmd.PropertySet.AutoDeclineFutureRequestsWhenOOF = autoReplyConfiguration.AutoDeclineNewRequests;
                }
                else if (autoReplyConfiguration.AutoDeclineNewRequests)
                {
                    Operation.AddWarning(AdsiStrings.ErrorAutomaticDeclineMeetingInvitationsNotSupported);
                }

                // Cancelling meetings sets both decline flags together.
                if (autoReplyConfiguration.CancelMeetings)
                {
                    if (!autoDeclineNewRequestsSupported)
                    {
                        Operation.AddWarning(AdsiStrings.ErrorMeetingCancelationNotSupported);
                    }
                    else
                    {
                        cmd.PropertySet.DeclineEventsForScheduledOOF = true;
                        cmd.PropertySet.DeclineAllEventsForScheduledOOF = true;
                    }
                }

                if (autoReplyConfiguration.BlockCalendar)
                {
                    if (!autoDeclineNewRequestsSupported)
                    {
                        Operation.AddWarning(AdsiStrings.ErrorCalendarBlockingNotSupported);
                    }
                    else
                    {
                        cmd.PropertySet.CreateOOFEvent = true;
                        cmd.PropertySet.OOFEventSubject = autoReplyConfiguration.BlockCalendarEventTitle;
                    }
                }

                // A decline message is attached only when a decline flag is on; on versions before
                // 2019 neither flag is assigned by this method.
                if (cmd.PropertySet.AutoDeclineFutureRequestsWhenOOF || cmd.PropertySet.DeclineEventsForScheduledOOF)
                {
                    cmd.PropertySet.DeclineMeetingMessage = GetDeclineMessageForCommand(autoReplyConfiguration);
                }
            }
        }

        /// <summary>
        /// Chooses the text sent with declined meetings: the external auto-reply message, the
        /// internal one, or a custom message; any other message type throws.
        /// </summary>
        internal static string GetDeclineMessageForCommand(AdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration)
        {
            switch (autoReplyConfiguration.CancelMeetingMessageType)
            {
                case ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_EXTERNAL:
                    return autoReplyConfiguration.ExternalMessage;
                case ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_INTERNAL:
                    return autoReplyConfiguration.InternalMessage;
                case ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM.ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_CUSTOM:
                    return autoReplyConfiguration.CancelMeetingMessage;
                default:
                    throw new NotSupportedException();
            }
        }

        private void SaveMailboxRights(System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            var mailboxParameters = (AdmExchangeMailboxParameters)Operation.MailParameters;

            // Returns without error when the modification flag is off or the rights collection is
            // null; the public folder check comes after the null check, so a null collection never
            // throws here.
            if (!mailboxParameters.MailboxRightsModificationEnabled)
            {
                return;
            }

            var mailboxRightsCopy = mailboxParameters.MailboxRightsInternal;

            if (mailboxRightsCopy == null)
            {
                return;
            }

            EnsureIsNotPublicFolderMailbox();

            // The actual commands come from the two-argument SaveMailboxRights overload.
            SaveMailboxRights(psCommands, mailboxRightsCopy);
        }

        private void SaveCalendarPermissions(System.Collections.Generic.List<IIdentityPowerShellCommand> psCommands)
        {
            var mailboxParameters = (AdmExchangeMailboxParameters)Operation.MailParameters;

            if (!mailboxParameters.CalendarPermissionsModificationEnabled)
            {
                return;
            }

            // Any calendar permission change needs 2013 or later; the version text given to the
            // message is the literal 2013.
            if (ApiAdapter.ApiVersion < ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013)
            {
                throw new NotSupportedException(string.Format(
                    CultureInfo.CurrentCulture, AdsiStrings.ErrorExchangeOperationNotSupportedTemplate, "2013"));
            }

            EnsureIsNotPublicFolderMailbox();

            var permissionModifications = mailboxParameters.CalendarPermissionsInternal;
            // A null collection becomes an empty one with OverrideOldValues set, and it then takes
            // the same path as a real collection.
            if (permissionModifications == null)
            {
                permissionModifications = new AdmExchangeCalendarPermissionModificationCollection();
                permissionModifications.OverrideOldValues = true;
            }

            // All trustees named in the modifications are resolved in one batch before the
            // modifications are applied.
            EnsureObjectReferencesResolved(permissionModifications);

            // The applier starts from the mailbox's current calendar permissions and exposes them
            // through CurrentValuesMap for the comparisons below.
            var permissionsModificationApplier = new CalendarPermissionsModificationApplier(
                MailboxParametersHelper.GetCalendarPermissions(Operation.PureRecipient, ApiAdapter, true));

            // combine collections
            var combinedValues = permissionsModificationApplier.ApplyModifications(permissionModifications);

            // add/modify if needed
            var identity = MailboxParametersHelper.GetMailboxCalendarIdentity(Operation.PureRecipient, ApiAdapter);
            {
                // Compared by SID, so two references to one account count once; every trustee kept
                // after the change goes in here, and any current entry missing from this set is
                // removed further down.
                var newPermissionTrustees = new System.Collections.Generic.HashSet<AdmObjectReference>(AdmObjectReferenceEqualityComparer.SidComparer);

                // the value will not be returned by the API, so add it directly
                newPermissionTrustees.Add(AdmObjectReference.CreateFromSid(
                    new Sid(WellKnownSidType.WorldSid, domainSid: null)));

                foreach (var combinedPermission in combinedValues)
                {
                    // Entries without a trustee are ignored: they create no command and protect no
                    // current entry from removal.
                    if (combinedPermission.TrusteeInternal != null)
                    {
                        newPermissionTrustees.Add(combinedPermission.TrusteeInternal);

                        SetIdentityPowerShellCommand<MailboxFolderPermissionPropertySet> cmd;

                        AdmExchangeCalendarPermission currentPermission;
                        // An existing trustee with the same right is skipped, a different right
                        // gets Set-MailboxFolderPermission, and a new trustee gets
                        // Add-MailboxFolderPermission; for example, a current Reviewer changed to
                        // Editor yields one Set command.
                        if (permissionsModificationApplier.CurrentValuesMap.TryGetValue(combinedPermission.TrusteeInternal, out currentPermission))
                        {
                            if (currentPermission.AccessRight == combinedPermission.AccessRight)
                            {
                                continue;
                            }

                            cmd = new SetMailboxFolderPermissionCommand();
                        }
                        else
                        {
                            cmd = new AddMailboxFolderPermissionCommand();
                        }

                        cmd.Identity = identity;

                        // A false result (custom rights) drops the command, but the trustee is
                        // already in newPermissionTrustees, so its current entry is left as it is.
                        if (SaveCalendarPermissionToPropertySet(cmd.PropertySet, combinedPermission))
                        {
                            psCommands.Add(cmd);
                        }
                    }
                }

                // Trustees to remove are gathered first so they can be resolved together before
                // their Remove commands are built.
                var unresolvedTrustees = new System.Collections.Generic.List<AdmObjectReference>();

                // remove any existing permissions not currently in the collection
                foreach (var currentValuePair in permissionsModificationApplier.CurrentValuesMap)
                {
                    if (!newPermissionTrustees.Contains(currentValuePair.Key))
                    {
                        // delegates permission entry is created by Exchange automatically
                        // (with not recognized calendar name, which we can't set), so replace with view permission instead
                        if (!string.IsNullOrEmpty(currentValuePair.Key.ObjectSid) && new Sid(currentValuePair.Key.ObjectSid).IsWellKnown(WellKnownSidType.ThisOrganizationSid))
                        {
                            // The organization entry is set to None only when it is not None
                            // already, which avoids a redundant command; the boolean result is not
                            // checked because the None right always returns true.
                            if (currentValuePair.Value.AccessRight != ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_NONE)
                            {
                                var cmd = new SetMailboxFolderPermissionCommand();
                                cmd.Identity = identity;
                                SaveCalendarPermissionToPropertySet(
                                    cmd.PropertySet,
                                    new AdmExchangeCalendarPermission(currentValuePair.Key, ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_NONE));
                                psCommands.Add(cmd);
                            }
                        }
                        else
                        {
                            unresolvedTrustees.Add(currentValuePair.Key);
                        }
                    }
                }

                if (unresolvedTrustees.Count > 0)
                {
                    // Resolved in one call before each trustee is converted into the command's
                    // User value.
                    ObjectReferenceResolver.ResolveObjectReferences(unresolvedTrustees);

                    foreach (var unresolvedTrustee in unresolvedTrustees)
                    {
                        // One Remove-MailboxFolderPermission command per removed trustee, appended
                        // after all Add and Set commands.
                        var cmd = new RemoveMailboxFolderPermissionCommand();
                        cmd.Identity = identity;
                        cmd.PropertySet.User = ApiAdapter.PrincipalReferenceConverter.ConvertToApiSpecificObjectId(
                            unresolvedTrustee, ObjectReferenceConverters.ConversionType.ForCalendarPermissions);
                        psCommands.Add(cmd);
                    }
                }
            }
        }

        private bool SaveCalendarPermissionToPropertySet(
            MailboxFolderPermissionPropertySet propertySet, AdmExchangeCalendarPermission permission)
        {
            // Fills User and the access right for one permission and tells the caller whether the
            // command is usable; User is assigned before the switch, so it is set even when false
            // is returned.
            propertySet.User = ApiAdapter.PrincipalReferenceConverter.ConvertToApiSpecificObjectId(
                permission.TrusteeInternal, ObjectReferenceConverters.ConversionType.ForCalendarPermissions);

            MailboxFolderSharingPermissionFlags delegateFlags = MailboxFolderSharingPermissionFlags.None;

            switch (permission.AccessRight)
            {
                case ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_NONE:
                    propertySet.AccessRights = MailboxFolderAccessRight.None;
                    break;
                case ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_AVAILABILITYONLY:
                    propertySet.AccessRights = MailboxFolderAccessRight.AvailabilityOnly;
                    break;
                case ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_LIMITEDDETAILS:
                    propertySet.AccessRights = MailboxFolderAccessRight.LimitedDetails;
                    break;
                case ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_REVIEWER:
                    propertySet.AccessRights = MailboxFolderAccessRight.Reviewer;
                    break;
                case ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_EDITOR:
                    propertySet.AccessRights = MailboxFolderAccessRight.Editor;
                    break;
                // Both delegate levels map to Editor and differ only in the sharing flags:
                // Delegate alone, or Delegate plus CanViewPrivateItems.
                case ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_DELEGATE:
                    propertySet.AccessRights = MailboxFolderAccessRight.Editor;
                    delegateFlags = MailboxFolderSharingPermissionFlags.Delegate;
                    break;
                case ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_DELEGATEANDPRIVATEEVENTS:
                    propertySet.AccessRights = MailboxFolderAccessRight.Editor;
                    delegateFlags = MailboxFolderSharingPermissionFlags.Delegate | MailboxFolderSharingPermissionFlags.CanViewPrivateItems;
                    break;
                case ADM_EXCHANGE_CALENDAR_RIGHT_ENUM.ADM_EXCHANGE_CALENDAR_RIGHT_CUSTOM:
                default:
                    // can't set any arbitrary calendar name
                    return false;
            }

            // Sharing flags matter only for Editor. On Exchange Online they are written unless the
            // user is Anonymous or Default with no delegate flags, so plain Editor for Default
            // assigns nothing while plain Editor for another user assigns None; on other versions
            // a delegate level throws.
            if (propertySet.AccessRights == MailboxFolderAccessRight.Editor)
            {
                if (ApiAdapter.ApiVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
                {
                    // sharing flags are set for the Default and Anonymous trustees only when there are any
                    if (!(StringComparer.OrdinalIgnoreCase.Equals(propertySet.User, "Anonymous") || StringComparer.OrdinalIgnoreCase.Equals(propertySet.User, "Default"))
                        || delegateFlags != MailboxFolderSharingPermissionFlags.None)
                    {
                        propertySet.SharingPermissionFlags = delegateFlags;
                    }
                }
                else if (delegateFlags != MailboxFolderSharingPermissionFlags.None)
                {
                    throw new NotSupportedException(AdsiStrings.ErrorDelegatePermissionLevelNotSupported);
                }
            }

            return true;
        }

        private void EnsureObjectReferencesResolved(AdmExchangeCalendarPermissionModificationCollection permissionModifications)
        {
            // Collects every non-null trustee from the modifications and resolves them in a single
            // call; the modification count is the list's upper bound, so it is used as the
            // capacity.
            var unresolvedReferences = new System.Collections.Generic.List<AdmObjectReference>(permissionModifications.Count);

            foreach (var modification in permissionModifications)
            {
                if (modification.Value.TrusteeInternal != null)
                {
                    unresolvedReferences.Add(modification.Value.TrusteeInternal);
                }
            }

            ObjectReferenceResolver.ResolveObjectReferences(unresolvedReferences);
        }

        private void EnsureIsNotPublicFolderMailbox()
        {
            // Shared guard for mailbox-only settings; by the time it runs from AddPSCommands,
            // MailboxType has already been cached.
            if (MailboxType == ExchangeMailboxType.PublicFolderMailbox)
            {
                throw new NotSupportedException(AdsiStrings.ErrorOperationNotSupportedPublicFolderMbxs);
            }
        }
    }
}
