/*
 * Applies the mailbox part of a mail parameters operation to the target directory object, on top
 * of what the base mail persister writes. SaveChangesToPropertyList runs the base save and then,
 * for mailbox parameters only, refuses settings this path cannot handle. It then writes the
 * managed folder policy link, storage quotas and mailbox features into the property list, and
 * finally applies auto-reply settings and mailbox rights through their own managers. The feature
 * saves share one ProtocolSettingsCollection built from the current protocolSettings values and
 * written back once at the end. Changes to the UIS and UDN bits of msExchOmaAdminWirelessEnable
 * are checked against the stored value before that write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
    /// <summary>
    /// Mailbox persister: the base class handles shared mail parameters, and this class adds
    /// quotas, per-protocol features, UM, retention hold, wireless flags, auto-reply and mailbox
    /// rights.
    /// </summary>
    internal class AdmExchangeMailboxParametersPersister : AdmExchangeMailParametersPersister
    {
        /// <summary>
        /// Win32 code wrapped by ComHresult.FromWin32 into the HRESULT of every
        /// DirectoryComException this class throws, so callers see one error code whatever the rule
        /// that failed.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;

        /// <summary>
        /// Indices of values inside a single protocol's entry in the protocolSettings collection,
        /// used only by SaveProtocolMailboxFeature; each index is written only when its matching
        /// modification flag is set.
        /// </summary>
        private const int UseProtocolDefaultsSetting = 1;
        private const int MessageEncodingSetting = 2;
        private const int CharacterSetSetting = 3;
        private const int UseRichTextFormatSetting = 4;
        private const int IncludePublicFoldersOnFolderListRequestSetting = 5;
        private const int DisableFastMessageRetrievalSetting = 6;
        private const int MessagesRetrievalMimeFormatSetting = 8;

        /// <summary>
        /// Set once by the constructor and used only by SaveAutoReplyConfiguration.
        /// </summary>
        private IAutoReplyConfigurationManager autoReplyConfigurationManager;

        public AdmExchangeMailboxParametersPersister(SetMailParametersOperation operation, IAdmObjectReferenceResolver objectReferenceResolver,
            ILegacySecurityDescriptorProvider securityDescriptorProvider, IProxyAddressUniquenessQueries proxyAddressUniquenessQueries,
            IAutoReplyConfigurationManager autoReplyConfigurationManager)
            : base(operation, objectReferenceResolver, securityDescriptorProvider, proxyAddressUniquenessQueries)
        {
            this.autoReplyConfigurationManager = autoReplyConfigurationManager;
        }

        /// <summary>
        /// Order matters: the base writes come first, then refusals for unsupported settings, then
        /// property-list writes, then the two saves that act outside the property list.
        /// </summary>
        protected override void SaveChangesToPropertyList()
        {
            base.SaveChangesToPropertyList();

            // Parameters of any other type get only the base handling.
            var mailboxParameters = Operation.MailParameters as AdmExchangeMailboxParameters;
            if (mailboxParameters == null)
            {
                return;
            }

            // Calendar settings and permissions are refused with PowerlessExchangeApiException,
            // the exception type that the rights and auto-reply saves rethrow unwrapped.
            if (mailboxParameters.CalendarSettingsModificationEnabled)
            {
                throw new PowerlessExchangeApiException(AdsiStrings.ErrorModifyCalendarSettingsViaAdsi);
            }
            if (mailboxParameters.CalendarPermissionsModificationEnabled)
            {
                throw new PowerlessExchangeApiException(AdsiStrings.ErrorModifyCalendarPermissionsViaAdsi);
            }

            // Sharing, role assignment, address book and retention policies are refused with
            // NotSupportedException, whose message names the parameter and Exchange2010MinVersion.
            if (mailboxParameters.SharingPolicyModificationEnabled)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorModifyParameterVersionTemplate,
                        Resources.ExchangeParameterNames.FederatedSharingPolicy,
                        Exchange2010MinVersion));
            }

            if (mailboxParameters.ManagedFolderMailboxPolicyModificationEnabled)
            {
                // The policy reference is turned into its stored string form by the base helper;
                // the attribute takes that string directly.
                PutPropertyValue(
                    "msExchMailboxTemplateLink",
                    ConvertObjectReferenceToString(mailboxParameters.ManagedFolderMailboxPolicyInternal));
            }

            if (mailboxParameters.RoleAssignmentPolicyModificationEnabled)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorModifyParameterVersionTemplate,
                        Resources.ExchangeParameterNames.RoleAssignmentPolicy,
                        Exchange2010MinVersion));
            }

            if (mailboxParameters.AddressBookPolicyModificationEnabled)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorModifyParameterVersionTemplate,
                        Resources.ExchangeParameterNames.AddressBookPolicy,
                        Exchange2010MinVersion));
            }

            if (mailboxParameters.RetentionPolicyModificationEnabled)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorModifyParameterVersionTemplate,
                        Resources.ExchangeParameterNames.RetentionPolicy,
                        Exchange2010MinVersion));
            }

            // Quotas and features are written after every refusal check above has passed. A
            // request that is refused therefore never reaches these writes.
            SaveStorageQuotas(mailboxParameters.StorageQuotasInternal);
            SaveMailboxFeatures(mailboxParameters.MailboxFeaturesInternal);

            // Auto-reply settings and mailbox rights are saved last, as they go through the
            // auto-reply manager and the mailbox security descriptor, not the property list, and
            // a refusal thrown after them could not undo them.
            if (mailboxParameters.AutoReplyConfigurationModificationEnabled)
            {
                SaveAutoReplyConfiguration(mailboxParameters.AutoReplyConfigurationInternal);
            }

            if (mailboxParameters.MailboxRightsModificationEnabled)
            {
                var mailboxRights = mailboxParameters.MailboxRightsInternal;
                SaveMailboxRights(mailboxRights);
            }
        }

        /// <summary>
        /// Writes each quota attribute only when its own modification flag is set, so untouched
        /// quotas keep their directory values; the outer flag gates all of them.
        /// </summary>
        private void SaveStorageQuotas(AdmExchangeStorageQuotas storageQuotas)
        {
            if (!storageQuotas.IsModificationEnabled)
            {
                return;
            }
                
            if (storageQuotas.UseDatabaseQuotaDefaultsModificationEnabled)
            {
                PutPropertyValue("mDBUseDefaults", storageQuotas.UseDatabaseQuotaDefaults);
            }
            if (storageQuotas.IssueWarningQuotaModificationEnabled)
            {
                PutPropertyValue("mDBStorageQuota", storageQuotas.IssueWarningQuotaInternal);
            }
            if (storageQuotas.ProhibitSendQuotaModificationEnabled)
            {
                PutPropertyValue("mDBOverQuotaLimit", storageQuotas.ProhibitSendQuotaInternal);
            }
            if (storageQuotas.ProhibitSendReceiveQuotaModificationEnabled)
            {
                PutPropertyValue("mDBOverHardQuotaLimit", storageQuotas.ProhibitSendReceiveQuotaInternal);
            }
                
            // The three cases are checked in order, so UseDatabaseRetentionDefaults wins over
            // RetainDeletedItemsUntilBackup when both are true. Writing null for defaults clears
            // the per-mailbox flag value.
            if (storageQuotas.DeletedItemRetentionModificationEnabled)
            {
                if (storageQuotas.UseDatabaseRetentionDefaults)
                {
                    PutPropertyValue("deletedItemFlags", null);
                }
                else if (storageQuotas.RetainDeletedItemsUntilBackup)
                {
                    PutPropertyValue("deletedItemFlags", (int)DeletedItemFlags.RetainUntilBackup);
                }
                else
                {
                    PutPropertyValue("deletedItemFlags", (int)DeletedItemFlags.RetainUntilPeriod);
                }
            }
            // The value is given in days and stored in seconds: 14 days becomes 14 * 86400 =
            // 1209600. A null value clears the attribute.
            if (storageQuotas.RetainDeletedItemsForModificationEnabled)
            {
                if (storageQuotas.RetainDeletedItemsForInternal != null)
                {
                    PutPropertyValue(
                        "garbageCollPeriod",
                        storageQuotas.RetainDeletedItemsForInternal.Value * 86400);
                }
                else
                {
                    PutPropertyValue("garbageCollPeriod", null);
                }
            }
        }

        /// <summary>
        /// Dispatches every modified feature by its FeatureType. Protocol features edit a shared
        /// collection, and wireless features edit bits of msExchOmaAdminWirelessEnable.
        /// </summary>
        private void SaveMailboxFeatures(AdmExchangeMailboxFeatureCollection mailboxFeatures)
        {
            if (!mailboxFeatures.IsModificationEnabled)
            {
                return;
            }

            // The current protocolSettings values are read once into a collection. The OWA, MAPI,
            // POP3 and IMAP saves all change this same instance, and it is written back whole
            // after the loop.
            var protocolSettingsCollection = 
                new ProtocolSettingsCollection(AdsiHelper.GetAttributeValues<string>(Operation.TargetObject, "protocolSettings"));

            // Set when a UIS or UDN entry is handled, so the cross-check between those two bits
            // runs once after all flag writes are merged.
            var uisAndUdmFeatureModified = false;
            foreach (AdmExchangeMailboxFeature mailboxFeature in mailboxFeatures)
            {
                // Features without modifications are skipped before the switch, so an untouched
                // archive, Outlook app or litigation hold entry does not throw.
                if (!mailboxFeature.ContainsModifications)
                {
                    continue;
                }
                // Each cast assumes the concrete class matches FeatureType; a mismatch throws
                // InvalidCastException. Types not listed fall through without action.
                switch (mailboxFeature.FeatureType)
                {
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA:
                    {
                        SaveOwaMailboxFeature((AdmExchangeMailboxOwaFeature)mailboxFeature, protocolSettingsCollection);
                    }
                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_DEVICEACCESS:
                    {
                        SaveActiveSyncMailboxFeature((AdmExchangeMailboxActiveSyncFeature)mailboxFeature);
                    }
                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UNIFIEDMESSAGING:
                    {
                        SaveUMMailboxFeature((AdmExchangeMailboxUnifiedMessagingFeature)mailboxFeature);
                    }
                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI:
                    {
                        SaveMapiMailboxFeature((AdmExchangeMailboxMapiFeature)mailboxFeature, protocolSettingsCollection);
                    }
                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3:
                    {
                        SavePop3MailboxFeature((AdmExchangeMailboxPop3Feature)mailboxFeature, protocolSettingsCollection);
                    }
                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_IMAP:
                    {
                        SaveImapMailboxFeature((AdmExchangeMailboxImapFeature)mailboxFeature, protocolSettingsCollection);
                    }
                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ARCHIVE:
                    {
                        // Archive and litigation hold are refused with the Exchange 2010 minimum
                        // version. The Outlook app feature further down is refused without a
                        // version.
                        throw new NotSupportedException(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                AdsiStrings.ErrorFeatureNotSupportedVersionTemplate,
                                ActionNameTemplates.ArchiveFeature,
                                Exchange2010MinVersion));
                    }
                // OMA, UIS and UDN share the msExchOmaAdminWirelessEnable attribute, and each call
                // sets or clears only its own disabled bit.
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OMA:
                    {
                        SaveOmaAdminWirelessEnableFlagsMailboxFeature(
                            mailboxFeature, OmaAdminWirelessEnableFlags.OmaDisabled);
                    }
                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UIS:
                    {
                        SaveOmaAdminWirelessEnableFlagsMailboxFeature(
                            mailboxFeature, OmaAdminWirelessEnableFlags.UsnDisabled);
                        uisAndUdmFeatureModified = true;
                    }
                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_UDN:
                    {
                        SaveOmaAdminWirelessEnableFlagsMailboxFeature(
                            mailboxFeature, OmaAdminWirelessEnableFlags.UdnDisabled);
                        uisAndUdmFeatureModified = true;
                    }

                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP:
                    {
                        throw new NotSupportedException(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                AdsiStrings.ErrorFeatureNotSupportedTemplate,
                                ActionNameTemplates.ExchangeOutlookAppFeatureName));
                    }
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_RETENTIONHOLD:
                    {
                        SaveRetentionHoldMailboxFeature((AdmExchangeMailboxRetentionHoldFeature)mailboxFeature);
                    }
                    break;
                case ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_LITIGATIONHOLD:
                    {
                        throw new NotSupportedException(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                AdsiStrings.ErrorFeatureNotSupportedVersionTemplate,
                                ActionNameTemplates.LitigationHoldFeatureName,
                                Exchange2010MinVersion));
                    }
                }
            }

            // Runs after the loop, so when both UIS and UDN were changed, the check sees the
            // combined pending value and mask.
            if (uisAndUdmFeatureModified)
            {
                VerifyUisAndUdnFeaturesModifications();
            }

            // Written whenever feature modification is enabled, even if no protocol entry changed.
            // A throw inside the loop skips this write, so the collection edits are lost.
            PutPropertyValue("protocolSettings", protocolSettingsCollection.ToStrings());
        }

        /// <summary>
        /// The HTTP entry follows Enabled for every version. An OWA entry is also set for
        /// recipients at Exchange 2007 or later.
        /// </summary>
        private void SaveOwaMailboxFeature(AdmExchangeMailboxOwaFeature mailboxFeature, ProtocolSettingsCollection protocolSettingsCollection)
        {
            if (mailboxFeature.EnabledModificationEnabled)
            {
                protocolSettingsCollection.GetSettings("HTTP", true).Enabled = mailboxFeature.Enabled;
                if (Operation.RecipientVersion >= ExchangeVersion.Exchange2007)
                {
                    protocolSettingsCollection.GetSettings("OWA", true).Enabled = mailboxFeature.Enabled;
                }
            }
            // The policy refusal comes after the Enabled change to the collection; the throw skips
            // the final protocolSettings write, so that change is never stored.
            if (mailboxFeature.PolicyModificationEnabled)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorModifyParameterVersionTemplate,
                        Resources.ExchangeParameterNames.OwaMailboxPolicy,
                        Exchange2010MinVersion));
            }
        }

        /// <summary>
        /// ActiveSync is refused for recipients older than Exchange 2007, before any flag is looked
        /// at.
        /// </summary>
        private void SaveActiveSyncMailboxFeature(AdmExchangeMailboxActiveSyncFeature mailboxFeature)
        {
            if (Operation.RecipientVersion < ExchangeVersion.Exchange2007)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorFeatureNotSupportedVersionTemplate,
                        ActionNameTemplates.ActiveSyncFeatureName,
                        Exchange2007MinVersion));
            }
            if (mailboxFeature.EnabledModificationEnabled)
            {
                var omaAdminWirelessEnable =
                    mailboxFeature.Enabled ? MobileFeaturesEnabled.DeviceAccessEnabled: MobileFeaturesEnabled.DeviceAccessDisabled;

                // The enum value is written with an extra argument 4, in the position where the UM
                // and OMA flag writes in this class pass their bit mask.
                PutPropertyValue("msExchOmaAdminWirelessEnable", (int)omaAdminWirelessEnable, 
                    4);
            }
            if (mailboxFeature.PolicyModificationEnabled)
            {
                PutPropertyValue("msExchMobileMailboxPolicyLink", ConvertObjectReferenceToString(mailboxFeature.PolicyInternal));
            }
        }

        /// <summary>
        /// Checks run in a fixed order: version, then enable or disable (always refused), then the
        /// need for a resolvable current UM template, then PIN reset. Only after these does it
        /// write policy, operator number, extensions and flags.
        /// </summary>
        private void SaveUMMailboxFeature(AdmExchangeMailboxUnifiedMessagingFeature mailboxFeature)
        {
            if (Operation.RecipientVersion < ExchangeVersion.Exchange2007)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorFeatureNotSupportedVersionTemplate,
                        ActionNameTemplates.UMFeatureName,
                        Exchange2007MinVersion));
            }

            if (mailboxFeature.EnabledModificationEnabled)
            {
                // The template is chosen by direction, and the same Exchange 2007 detail text
                // fills it in either case.
                var message = mailboxFeature.Enabled ? 
                    AdsiStrings.ErrorEnableUMFeatureExchange2007Template : AdsiStrings.ErrorDisableUMFeatureExchange2007Template;
                throw new PowerlessExchangeApiException(
                    string.Format(CultureInfo.CurrentCulture, message, 
                    AdsiStrings.ErrorOperationNotSupportedForExchange2007Mailboxes));
            }

            // An empty link, or one that does not resolve to a UMMailboxPolicy in the
            // organization, means UM is treated as not enabled. The resolved template is also
            // needed for the dial plan check below.
            var templateLinkValue = AdsiHelper.GetAttributeValue<string>(Operation.TargetObject, "msExchUMTemplateLink");
            UMMailboxPolicy currentTemplate;
            if (string.IsNullOrEmpty(templateLinkValue) ||
                !Operation.ExchangeOrganization.TryGetObject(new DN(templateLinkValue), out currentTemplate))
            {
                throw new DirectoryComException(
                    AdsiStrings.ErrorModifyUMParametersFeatureNotEnabled,
                    ComHresult.FromWin32(ErrorDsUnwillingToPerform));
            }

            if (mailboxFeature.PinResetEnabled)
            {
                throw new PowerlessExchangeApiException(AdsiStrings.ErrorResetUMPinNotSupportedByAdsi);
            }
            if (mailboxFeature.PolicyModificationEnabled)
            {
                // A null policy is refused, so the policy link can be changed but never cleared
                // here.
                var newPolicyValue = mailboxFeature.PolicyInternal;
                if (newPolicyValue == null)
                {
                    throw new DirectoryComException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            AdsiStrings.ErrorModifyExchangeParameterTemplate,
                            Resources.ExchangeParameterNames.ExchangeUnifiedMessagingMailboxPolicy,
                            AdsiStrings.ErrorNoNewValueSpecified),
                        ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }

                UMMailboxPolicy newPolicy;
                if (!Operation.ExchangeOrganization.TryGetObject(newPolicyValue, out newPolicy))
                {
                    var messageDetails = string.Format(
                        CultureInfo.CurrentCulture, AdsiStrings.ErrorNotValieUMPolicyTemplate, newPolicyValue);
                    throw new DirectoryComException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            AdsiStrings.ErrorModifyExchangeParameterTemplate,
                            Resources.ExchangeParameterNames.ExchangeUnifiedMessagingMailboxPolicy,
                            messageDetails),
                        ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }
                // The new policy must belong to the same dial plan as the current template; the
                // two are compared by ObjectGuid, not by name.
                if (currentTemplate.DialPlan.ObjectGuid != newPolicy.DialPlan.ObjectGuid)
                {
                    var messageDetails = string.Format(
                        CultureInfo.CurrentCulture, AdsiStrings.ErrorUMPolicyNotInDialPlanTemplate, currentTemplate.DialPlan.Name);
                    throw new DirectoryComException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            AdsiStrings.ErrorModifyExchangeParameterTemplate,
                            Resources.ExchangeParameterNames.ExchangeUnifiedMessagingMailboxPolicy,
                            messageDetails),
                        ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }

                // The DN of the resolved policy is stored, not the reference the caller passed.
                PutPropertyValue("msExchUMTemplateLink", newPolicy.DN.ToString());
            }
            if (mailboxFeature.OperatorNumberModificationEnabled)
            {
                PutPropertyValue("msExchUMOperatorNumber", mailboxFeature.OperatorNumber);
            }
            if (mailboxFeature.ExtensionsModificationEnabled)
            {
                // The applier gets the provider's GetValues as a delegate along with the current
                // proxyAddresses values. It returns the full updated address list, which replaces
                // the attribute as strings.
                Func<string[]> proxyAddressesCache =
                    new ProxyAddressesProvider(Operation.TargetObject).GetValues;
                var applier = new UMExtensionModificationApplier(proxyAddressesCache,
                        AdsiHelper.GetAttributeValues<string>(Operation.TargetObject, "proxyAddresses"));
                var updatedEmailAddresses =
                    applier.ApplyModificationsToEmailAddresses(mailboxFeature.ExtensionsInternal);
                PutPropertyValue("proxyAddresses",
                                 Array.ConvertAll<AdmExchangeProxyAddress, string>(
                                    updatedEmailAddresses, x => x.ToString()));

                // Runs after the new addresses are put, so the base uniqueness check sees the
                // updated values.
                CheckProxyAddressesUniqueness();
            }

            if (mailboxFeature.AllowUMCallsFromNonUsersFlagModificationEnabled)
            {
                PutPropertyValue("msExchUMListInDirectorySearch", (int)mailboxFeature.AllowUMCallsFromNonUsersFlag);
            }
            // Builds a value and a mask together: a bit enters the mask only when its modification
            // flag is set, and enters the value only when it is also true. For example, enabling
            // ASR and disabling fax gives mask ASREnabled|FaxEnabled and value ASREnabled. Nothing
            // is written when the mask stays None.
            var umFeatureFlags2 = UMEnabledFlags.None;
            var umFeatureMask2 = UMEnabledFlags.None;
            if (mailboxFeature.AnonymousCallersCanLeaveMessagesModificationEnabled)
            {
                umFeatureMask2 |= UMEnabledFlags.AnonymousCallersCanLeaveMessages;
                if (mailboxFeature.AnonymousCallersCanLeaveMessages)
                {
                    umFeatureFlags2 |= UMEnabledFlags.AnonymousCallersCanLeaveMessages;
                }
            }
            if (mailboxFeature.AutomaticSpeechRecognitionEnabledModificationEnabled)
            {
                umFeatureMask2 |= UMEnabledFlags.ASREnabled;
                if (mailboxFeature.AutomaticSpeechRecognitionEnabled)
                {
                    umFeatureFlags2 |= UMEnabledFlags.ASREnabled;
                }
            }
            if (mailboxFeature.FaxEnabledModificationEnabled)
            {
                umFeatureMask2 |= UMEnabledFlags.FaxEnabled;
                if (mailboxFeature.FaxEnabled)
                {
                    umFeatureFlags2 |= UMEnabledFlags.FaxEnabled;
                }
            }
            if (umFeatureMask2 != UMEnabledFlags.None)
            {
                PutPropertyValue("msExchUMEnabledFlags", (int)umFeatureFlags2, (int)umFeatureMask2);
            }

            if (mailboxFeature.CallAnsweringRulesEnabledModificationEnabled)
            {
                // The whole stored value is read and only PersonalAutoAttendantEnabled is changed,
                // so the other bits are kept. A missing attribute reads as -1, all bits set;
                // disabling then writes -1 with only that bit cleared.
                var umFeatureFlags2Ex = (UMMailboxEnabledFlags2)AdsiHelper.GetAttributeValue<int>(Operation.TargetObject, "msExchUMEnabledFlags2", -1);
                if (mailboxFeature.CallAnsweringRulesEnabled)
                {
                    umFeatureFlags2Ex |= UMMailboxEnabledFlags2.PersonalAutoAttendantEnabled;
                }
                else
                {
                    umFeatureFlags2Ex &= ~UMMailboxEnabledFlags2.PersonalAutoAttendantEnabled;
                }

                PutPropertyValue("msExchUMEnabledFlags2", (int)umFeatureFlags2Ex);
            }
        }

        /// <summary>
        /// MAPI carries only the Enabled toggle, stored in the shared collection.
        /// </summary>
        private static void SaveMapiMailboxFeature(AdmExchangeMailboxMapiFeature mailboxFeature, ProtocolSettingsCollection protocolSettingsCollection)
        {
            if (mailboxFeature.EnabledModificationEnabled)
            {
                protocolSettingsCollection.GetSettings("MAPI", true).Enabled = mailboxFeature.Enabled;
            }
        }

        /// <summary>
        /// POP3 and IMAP share SaveProtocolMailboxFeature and differ only in the protocol name of
        /// their entry.
        /// </summary>
        private static void SavePop3MailboxFeature(AdmExchangeMailboxPop3Feature mailboxFeature, ProtocolSettingsCollection protocolSettingsCollection)
        {
            SaveProtocolMailboxFeature(mailboxFeature, protocolSettingsCollection, "POP3");
        }

        private static void SaveImapMailboxFeature(AdmExchangeMailboxImapFeature mailboxFeature, ProtocolSettingsCollection protocolSettingsCollection)
        {
            SaveProtocolMailboxFeature(mailboxFeature, protocolSettingsCollection, "IMAP4");
        }

        /// <summary>
        /// The protocol's entry is fetched before any flag is checked; each value is then set only
        /// when its own modification flag is set.
        /// </summary>
        private static void SaveProtocolMailboxFeature(
            AdmExchangeMailboxProtocolFeatureBase mailboxFeature, ProtocolSettingsCollection protocolSettingsCollection, string protocolName)
        {
            var settings = protocolSettingsCollection.GetSettings(protocolName, true);
            if (mailboxFeature.EnabledModificationEnabled)
            {
                settings.Enabled = mailboxFeature.Enabled;
            }
            if (mailboxFeature.UseProtocolDefaultModificationEnabled)
            {
                settings.SetValue(UseProtocolDefaultsSetting, mailboxFeature.UseProtocolDefault);
            }
            if (mailboxFeature.MessagesRetrievalMimeFormatModificationEnabled)
            {
                settings.SetValue(MessagesRetrievalMimeFormatSetting, (int)mailboxFeature.MessagesRetrievalMimeFormat);
            }
            // Legacy parameters are applied only when the object is present; a set flag with null
            // parameters changes nothing.
            if (mailboxFeature.LegacyParametersModificationEnabled &&
                mailboxFeature.LegacyParametersInternal != null)
            {
                settings.SetValue(MessageEncodingSetting, (int)mailboxFeature.LegacyParametersInternal.MessageEncoding);
                settings.SetValue(CharacterSetSetting, mailboxFeature.LegacyParametersInternal.DefaultCharacterSet);
                settings.SetValue(UseRichTextFormatSetting, mailboxFeature.LegacyParametersInternal.UseRichTextFormat);

                var imapLegacyParameters = 
                    mailboxFeature.LegacyParametersInternal as AdmExchangeMailboxImapFeatureLegacyParameters;
                if (imapLegacyParameters != null)
                {
                    // Stored inverted: EnableFastMessageRetrieval true is written as false under
                    // the disable index. The public folder flag is stored as given. Both apply
                    // only to IMAP legacy parameters.
                    settings.SetValue(DisableFastMessageRetrievalSetting, !imapLegacyParameters.EnableFastMessageRetrieval);
                    settings.SetValue(
                        IncludePublicFoldersOnFolderListRequestSetting, 
                        imapLegacyParameters.IncludePublicFoldersOnFolderListRequest);
                }
            }
        }

        /// <summary>
        /// Requires Exchange 2007 or later. Enabling writes flag 1 and, when enable parameters are
        /// given, their start and end dates. Disabling writes 0 and clears both dates.
        /// </summary>
        private void SaveRetentionHoldMailboxFeature(AdmExchangeMailboxRetentionHoldFeature mailboxFeature)
        {
            if (Operation.RecipientVersion < ExchangeVersion.Exchange2007)
            {
                throw new NotSupportedException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorFeatureNotSupportedVersionTemplate,
                        ActionNameTemplates.UMFeatureName,
                        Exchange2007MinVersion));
            }

            if (mailboxFeature.EnabledModificationEnabled)
            {
                PutPropertyValue("msExchELCMailboxFlags", mailboxFeature.Enabled ? 1 : 0);
                if (mailboxFeature.Enabled)
                {
                    var enableParams = mailboxFeature.EnableParameters as AdmExchangeEnableRetentionHoldParams;
                    if (enableParams != null)
                    {
                        PutPropertyValue("msExchELCExpirySuspensionStart", enableParams.StartDate);
                        PutPropertyValue("msExchELCExpirySuspensionEnd", enableParams.EndDate);
                    }
                }
                else
                {
                    PutPropertyValue("msExchELCExpirySuspensionStart", null);
                    PutPropertyValue("msExchELCExpirySuspensionEnd", null);
                }
            }

            // Explicit date changes are handled after the enable or disable step, so they are the
            // last writes queued for these attributes.
            if (mailboxFeature.StartDateModificationEnabled)
            {
                PutPropertyValue("msExchELCExpirySuspensionStart", mailboxFeature.StartDate);
            }
            if (mailboxFeature.EndDateModificationEnabled)
            {
                PutPropertyValue("msExchELCExpirySuspensionEnd", mailboxFeature.EndDate);
            }
        }

        /// <summary>
        /// Folds one feature's disabled bit into msExchOmaAdminWirelessEnable. The mask starts from
        /// the mask already pending on the target's property list, or 0 when reading it throws
        /// COMException, and gains this bit. Successive OMA, UIS and UDN calls therefore widen a
        /// single masked write. The value starts from the stored attribute (0 if missing).
        /// Disabling sets the bit and enabling clears it; for example, disabling UDN on a stored 0
        /// writes UdnDisabled under a mask containing UdnDisabled.
        /// </summary>
        private void SaveOmaAdminWirelessEnableFlagsMailboxFeature(AdmExchangeMailboxFeature mailboxFeature, OmaAdminWirelessEnableFlags featureDisabledFlag)
        {
            if (!mailboxFeature.EnabledModificationEnabled)
            {
                return;
            }

            var targetObject = (IAdmPropertyList)Operation.TargetObject;
            OmaAdminWirelessEnableFlags mask;
            try
            {
                mask = (OmaAdminWirelessEnableFlags)(targetObject.GetPropertyItemMask("msExchOmaAdminWirelessEnable"));
            }
            catch (COMException)
            {
                mask = (OmaAdminWirelessEnableFlags)0;
            }

            mask |= featureDisabledFlag;
            var value = (OmaAdminWirelessEnableFlags)
                AdsiHelper.GetAttributeValue<int>(Operation.TargetObject, "msExchOmaAdminWirelessEnable", 0);
            if (!mailboxFeature.Enabled)
            {
                value |= featureDisabledFlag;
            }
            else
            {
                value &= ~featureDisabledFlag;
            }
            
            PutPropertyValue("msExchOmaAdminWirelessEnable", (int)value, (int)mask);
        }

        /// <summary>
        /// Enforces that UDN is never left enabled while UIS is disabled. It reads the pending
        /// entry for msExchOmaAdminWirelessEnable and returns without checking if there is none, if
        /// it is not an update, or if it does not hold exactly one value.
        /// </summary>
        private void VerifyUisAndUdnFeaturesModifications()
        {
            var targetObject = (IAdmPropertyList)this.Operation.TargetObject;

            IADsPropertyEntry propertyEntry;
            try
            {
                propertyEntry = (IADsPropertyEntry)((IADsPropertyList)targetObject).Item("msExchOmaAdminWirelessEnable");
            }
            catch (COMException)
            {
                return;
            }

            if (propertyEntry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
            {
                return;
            }

            var values = AdsPropertyEntry.ExtractRawValues<int>(propertyEntry, false);
            if (values == null || values.Length != 1)
            {
                return;
            }

            var modifiedOmaWirelessFlagsValue = (OmaAdminWirelessEnableFlags)values[0];

            OmaAdminWirelessEnableFlags mask;
            try
            {
                mask = (OmaAdminWirelessEnableFlags)(targetObject.GetPropertyItemMask("msExchOmaAdminWirelessEnable"));
            }
            catch (COMException)
            {
                // When the pending mask cannot be read, all three bits are treated as changed, so
                // both checks below use only the pending value.
                mask = (OmaAdminWirelessEnableFlags.OmaDisabled | OmaAdminWirelessEnableFlags.UdnDisabled | OmaAdminWirelessEnableFlags.UsnDisabled);
            }

            // Neither UIS nor UDN is part of the pending change, so there is nothing to check.
            if ((mask & OmaAdminWirelessEnableFlags.UsnDisabled) == 0 &&
                (mask & OmaAdminWirelessEnableFlags.UdnDisabled) == 0)
            {
                return;
            }

            // force evaluation of the current value of the attribute in the directory
            var currentOmaWirelessFlagsValue = GetOmaAdminWirelessEnableCurrentValue();

            // UDN is changing: the UIS state comes from the pending value if UIS is also in the
            // mask, otherwise from the directory. Enabling UDN while UIS ends up disabled is
            // refused.
            if ((mask & OmaAdminWirelessEnableFlags.UdnDisabled) != 0)
            {
                var newUdnFeatureDisabled = (modifiedOmaWirelessFlagsValue & OmaAdminWirelessEnableFlags.UdnDisabled) != 0;
                var newUsnFeatureDisabled =
                    ((mask & OmaAdminWirelessEnableFlags.UsnDisabled) != 0) ?
                        ((modifiedOmaWirelessFlagsValue & OmaAdminWirelessEnableFlags.UsnDisabled) != 0) :
                        ((currentOmaWirelessFlagsValue & OmaAdminWirelessEnableFlags.UsnDisabled) != 0);
                if (!newUdnFeatureDisabled && newUsnFeatureDisabled)
                {
                    throw new DirectoryComException(
                        AdsiStrings.UdnCannotBeEnabledWithoutUis,
                        ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }
            }

            // Mirror of the check above from the UIS side. For example, mask UsnDisabled only,
            // pending value with UsnDisabled set and a stored value with UdnDisabled clear means
            // UIS is off while UDN is on, so it throws.
            if ((mask & OmaAdminWirelessEnableFlags.UsnDisabled) != 0)
            {
                var newUsnFeatureDisabled = (modifiedOmaWirelessFlagsValue & OmaAdminWirelessEnableFlags.UsnDisabled) != 0;
                var newUdnFeatureDisabled =
                    ((mask & OmaAdminWirelessEnableFlags.UdnDisabled) != 0) ?
                        ((modifiedOmaWirelessFlagsValue & OmaAdminWirelessEnableFlags.UdnDisabled) != 0) :
                        ((currentOmaWirelessFlagsValue & OmaAdminWirelessEnableFlags.UdnDisabled) != 0);
                if (newUsnFeatureDisabled && !newUdnFeatureDisabled)
                {
                    throw new DirectoryComException(
                        AdsiStrings.UisCannotBeDisabledWithoutUdn,
                        ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }
            }
        }

        /// <summary>
        /// Loads the attribute with GetInfoEx on a clone rather than on Operation.TargetObject,
        /// whose property list holds the pending update. A missing value reads as 0.
        /// </summary>
        private OmaAdminWirelessEnableFlags GetOmaAdminWirelessEnableCurrentValue()
        {
            var tempTarget = AdsiHelper.CloneAdmObject(this.Operation.TargetObject);
            ((IADs)tempTarget).GetInfoEx(new[] { "msExchOmaAdminWirelessEnable" }, 0);

            return (OmaAdminWirelessEnableFlags)AdsiHelper.GetAttributeValue<int>(
                (IADsPropertyList)tempTarget, "msExchOmaAdminWirelessEnable", 0);
        }

        /// <summary>
        /// Applies owner and permission changes through the security descriptor provider. An owner
        /// flag with no owner only adds a warning, and nothing at all happens when there is no
        /// owner, no permission list and no modifications.
        /// </summary>
        private void SaveMailboxRights(AdmExchangeMailboxRights mailboxRights)
        {
            if (mailboxRights == null)
            {
                return;
            }

            AdmObjectReference newOwner = null;
            if (mailboxRights.OwnerModificationEnabled)
            {
                if (mailboxRights.OwnerInternal != null)
                {
                    newOwner = mailboxRights.OwnerInternal;
                }
                else
                {
                    this.Operation.AddWarning(AdsiStrings.WarningNewMailboxOwnerNotSpecified);
                }
            }

            AdmExchangeMailboxPermission[] permissions = null;
            if (mailboxRights.PermissionsModificationEnabled)
            {
                permissions = mailboxRights.GetPermissionsInternal();
            }

            var modifications = mailboxRights.GetModificationsInternal();
            if (newOwner != null || permissions != null || (modifications != null && modifications.Length > 0))
            {
                // Every reference used (the new owner and each trustee from permissions and
                // modifications) is gathered so the resolver handles them in one call before names
                // are taken from them.
                var references = new List<AdmObjectReference>();
                if (newOwner != null)
                {
                    references.Add(newOwner);
                }
                if (permissions != null)
                {
                    foreach (var permission in permissions)
                    {
                        references.Add(permission.TrusteeInternal);
                    }
                }
                if (modifications != null)
                {
                    foreach (var modification in modifications)
                    {
                        references.Add(modification.PermissionInternal.TrusteeInternal);
                    }
                }
                this.ObjectReferenceResolver.ResolveObjectReferences(references);

                string newOwnerPrincipalName = null;
                if (newOwner != null)
                {
                    // Stays null when the owner is not changing; the provider receives it
                    // unchanged.
                    newOwnerPrincipalName = SecurityDescriptorBase.ConvertObjectReferenceToPrincipalName(newOwner);
                }
                try
                {
                    // The current mailbox descriptor turns the full permission list and the
                    // per-entry modifications into ACE modifications, which are then applied
                    // together with the owner name.
                    var aceModifications = 
                        SecurityDescriptorProvider.GetMailboxSecurityDescriptor(Operation.TargetObject).ConvertToAceModifications(permissions, modifications);
                    SecurityDescriptorProvider.ModifyMailboxSecurityDescriptor(Operation.TargetObject, newOwnerPrincipalName, aceModifications);
                }
                catch (PowerlessExchangeApiException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new DirectoryComException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            AdsiStrings.ErrorModifyMailboxRightsTemplate,
                            ex.Message),
                        ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                }
            }
        }

        /// <summary>
        /// Hands the configuration to the auto-reply manager. Warnings for the three calendar
        /// options are added only after that call succeeds, so they report options set on the
        /// configuration, not options that were applied.
        /// </summary>
        private void SaveAutoReplyConfiguration(AdmExchangeMailboxAutoReplyConfiguration autoReplyConfiguration)
        {
            if (autoReplyConfiguration == null)
            {
                return;
            }

            try
            {
                autoReplyConfigurationManager.SetMailboxAutoReplayConfiguration(autoReplyConfiguration);

                if (autoReplyConfiguration.AutoDeclineNewRequests)
                {
                    Operation.AddWarning(AdsiStrings.ErrorAutomaticDeclineMeetingInvitationsNotSupported);
                }
                if (autoReplyConfiguration.CancelMeetings)
                {
                    Operation.AddWarning(AdsiStrings.ErrorMeetingCancelationNotSupported);
                }
                if (autoReplyConfiguration.BlockCalendar)
                {
                    Operation.AddWarning(AdsiStrings.ErrorCalendarBlockingNotSupported);
                }
            }
            catch (PowerlessExchangeApiException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unlike the mailbox rights wrapper, this one also passes the original exception
                // as the inner exception.
                throw new DirectoryComException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorModifyAutoReplySettingsTemplate,
                        ex.Message),
                    ComHresult.FromWin32(ErrorDsUnwillingToPerform), ex);
            }
        }
    }
}
