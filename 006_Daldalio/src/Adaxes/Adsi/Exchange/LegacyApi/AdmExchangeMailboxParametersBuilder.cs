/*
 * Builds the mailbox-specific part of the mail parameters that a GetMailParametersOperation
 * returns, on top of the general mail parameters that the base builder fills in. The constructor
 * resolves the target's mailbox database once. BuildMailParameters then reads directory attributes
 * from TargetObjectAsPropertyList to set policies, storage quotas, deleted-item retention,
 * protocol and UM features, the storage database path and linked mailbox data. Usage info, mailbox
 * rights and auto-reply settings come from injected services, and their failures are caught and
 * stored as per-parameter exceptions so the remaining parameters are still built.
 * AddPropertiesToFetch extends the attribute list the base class loads, and the populate methods
 * read those values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Exchange.ObjectReferenceConverters;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.Security;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Configuration.Relations;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.LegacyApi
{
    internal partial class AdmExchangeMailboxParametersBuilder : AdmExchangeMailParametersBuilder
    {
        #region Private members

        /// <summary>
        /// HRESULT given to the DirectoryComException objects created for calendar settings and
        /// calendar permissions, which this builder reports as unsupported instead of reading them.
        /// </summary>
        private const int PropertyNotSupportedHResult = unchecked((int)0x80005006);

        private IAutoReplyConfigurationManager autoReplyConfigurationManager;
        private IMailboxUsageInfoFetcher mailboxUsageInfoFetcher;
        /// <summary>
        /// Database resolved in the constructor, possibly null; when it is null, the storage
        /// database path and the database default quota and retention values stay unset.
        /// </summary>
        private ExchangeMailboxDatabase mailboxDatabase;

        #endregion

        #region Public members

        public AdmExchangeMailboxParametersBuilder(GetMailParametersOperation operation,
            IAdmObjectReferenceConverter objectReferenceProvider,
            ISecurityDescriptorProvider securityDescriptorProvider,
            IMailboxUsageInfoFetcher mailboxUsageInfoFetcher,
            IAutoReplyConfigurationManager autoReplyConfigurationManager)
            : base(operation, objectReferenceProvider, securityDescriptorProvider)
        {
            this.mailboxUsageInfoFetcher = mailboxUsageInfoFetcher;
            this.autoReplyConfigurationManager = autoReplyConfigurationManager;

            // Resolved once before any build step, so every populate step sees the same database;
            // each use of this field in the class checks it for null first.
            this.mailboxDatabase = ExchangeMailboxDatabase.GetMailboxDatabase(
                this.Operation.TargetObject,
                this.Operation.ExchangeOrganization);
        }

        public override void BuildMailParameters()
        {
            // The base call runs first so that MailParameters and its general values exist before
            // mailbox values are added; the cast below assumes the object is an
            // AdmExchangeMailboxParameters.
            base.BuildMailParameters();

            AdmExchangeMailboxParameters mailParameters = (AdmExchangeMailboxParameters)this.MailParameters;

            // Retention policy or managed folder mailbox policy
            const int ElcV2MailboxFlag = 2;
            // Bit value 2 of the ELC flags decides what kind of policy msExchMailboxTemplateLink
            // refers to: flags 2 or 3 give a retention policy, flags 0 or 1 give a managed folder
            // mailbox policy. A missing attribute reads as 0.
            int elcMailboxFlags = AdsiHelper.GetAttributeValue<int>(
                TargetObjectAsPropertyList, AdsiAttributeNames.MsExchELCMailboxFlags, 0);
            if ((elcMailboxFlags & ElcV2MailboxFlag)
                == ElcV2MailboxFlag)
            {
                mailParameters.RetentionPolicyInternal
                    = this.GetObjectReferenceFromPropertyValue("msExchMailboxTemplateLink",
                        ExchangeConfigurationObjectReferenceType.RetentionPolicy);
            }
            else
            {
                mailParameters.ManagedFolderMailboxPolicyInternal
                    = this.GetObjectReferenceFromPropertyValue("msExchMailboxTemplateLink",
                        ExchangeConfigurationObjectReferenceType.ManagedFolderMailboxPolicy);
            }

            // StorageQuotas
            this.PopulateStorageQuotasSettings();

            // Features
            this.PopulateMailboxFeatures();

            // Storage database
            if (this.mailboxDatabase != null)
            {
                // The path joins the server name, the leaf of the database's parent DN and the
                // database's own leaf with slashes; for example, server EX01 and DN
                // CN=DB1,CN=SG1,... give "EX01/SG1/DB1".
                StringBuilder sb = new StringBuilder();
                sb.Append(this.mailboxDatabase.Server.Name);
                sb.Append("/");
                sb.Append(this.mailboxDatabase.DN.Parent.Leaf.Value);
                sb.Append("/");
                sb.Append(this.mailboxDatabase.DN.Leaf.Value);
                mailParameters.StorageDatabaseInternal = sb.ToString();
            }

            // UsageInfo
            try
            {
                // This runs after the storage quotas were populated because the fetcher receives
                // StorageQuotasInternal; an exception goes into UsageInfoException instead of
                // propagating, so the other parameters are still built.
                mailParameters.UsageInfoInternal = this.mailboxUsageInfoFetcher.GetMailboxUsageInfo(
                    mailParameters.StorageQuotasInternal);
            }
            catch (Exception e)
            {
                mailParameters.UsageInfoException
                    = ExchangeApi.CreateGetParameterException(AdsiStrings.ErrorGetMailboxUsage, e);
            }

            // MailboxRights
            try
            {
                // Mailbox rights are built from the target's mailbox security descriptor; an
                // exception from either fetching or building is kept in GetMailboxRightsException
                // and MailboxRightsInternal stays unset.
                MailboxSecurityDescriptor mailboxSecurityDescriptor =
                    this.SecurityDescriptorProvider.GetMailboxSecurityDescriptor(this.Operation.TargetObject);
                mailParameters.MailboxRightsInternal = mailboxSecurityDescriptor.BuildMailboxRights();
            }
            catch (Exception e)
            {
                mailParameters.GetMailboxRightsException
                    = ExchangeApi.CreateGetParameterException(AdsiStrings.ErrorGetMailboxRights, e);
            }

            // Calendar settings
            AdmExchangeServerVersion serverVersion = mailParameters.ExchangeVersion;
            // The calendar settings exception is set only for Exchange 2007 servers.
            // For newer servers the exception field is left untouched.
            if (serverVersion == AdmExchangeServerVersion.Exchange2007)
            {
                // Calendar settings are not correctly returned, so we manually create exception here
                DirectoryComException operationNotSupportedException = new DirectoryComException(
                    AdsiStrings.ErrorOperationNotSupportedForExchange2007Mailboxes,
                    PropertyNotSupportedHResult);

                // The not-supported error is wrapped by ExchangeApi.CreateGetParameterException
                // under the calendar-settings read message, the same way the caught exceptions in
                // this method are wrapped.
                mailParameters.GetCalendarSettingsException
                    = ExchangeApi.CreateGetParameterException(AdsiStrings.ErrorReadCalendarSettings,
                        operationNotSupportedException);
            }

            // AutoReplyConfiguration
            try
            {
                // An exception from the auto-reply manager is stored in
                // GetAutoReplyConfigurationException, and AutoReplyConfigurationInternal stays
                // unset in that case.
                mailParameters.AutoReplyConfigurationInternal =
                    this.autoReplyConfigurationManager.GetMailboxAutoReplayConfiguration();
            }
            catch (Exception e)
            {
                mailParameters.GetAutoReplyConfigurationException
                    = ExchangeApi.CreateGetParameterException(AdsiStrings.ErrorGetAutomaticRepliesSettings, e);
            }

            // Calendar Permissions
            // Calendar permissions are not correctly returned, so we manually throw exception here
            // to set proper message
            mailParameters.GetCalendarPermissionsException = new DirectoryComException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    AdsiStrings.ErrorExchangeOperationNotSupportedTemplate,
                    "2013"), 
                PropertyNotSupportedHResult);

            // Linked mailbox info
            if (this.Operation.MailParametersType == ADM_EXCHANGE_MAILPARAMSTYPE_ENUM.adm_exchange_mailparamstype_linkedmailbox)
            {
                // Linked mailbox data is filled only for the linked-mailbox parameter type and
                // only when the operation has a master account; otherwise both linked-mailbox
                // properties stay unset.
                IAdmObject masterAccount = this.Operation.ExchangeOperationObjectInfo.MasterAccount;
                if (masterAccount != null)
                {
                    // The search starts from the master account; a null result leaves the linked
                    // mailbox and its trusted domains unset.
                    AdmSearchResult foundObject = AdmExchangeHelper.SearchLinkedMailbox(masterAccount);

                    if (foundObject != null)
                    {
                        string foundObjectDn = foundObject.AdsPath.DN;

                        AdmObjectReference foundObjectReference =
                            AdmObjectReference.CreateFromDN(foundObjectDn);

                        mailParameters.LinkedMailboxInternal = foundObjectReference;

                        // The managed domain is found by the domain name extracted from the found
                        // object's DN, and that domain's outbound related domains become the
                        // trusted-domain array.
                        ManagedDomain domain = ManagedDomainServices.GetManagedDomain(
                            Transform.ExtractDomainNameFromDN(new DN(foundObjectDn)));

                        mailParameters.LinkedMailboxTrustedDomainsInternal = AdmExchangeHelper.GetRelatedDomains(
                            domain, TrustDirection.Outbound).ToArray();
                    }
                }
            }
        }

        #endregion

        #region Protected members

        /// <summary>
        /// Appends the mailbox attribute names after the base class's own entries, so the values
        /// this class reads through TargetObjectAsPropertyList are loaded along with the target
        /// object.
        /// </summary>
        protected override void AddPropertiesToFetch(List<string> container)
        {
            base.AddPropertiesToFetch(container);

            // RetentionHoldFeature
            container.Add(AdsiAttributeNames.MsExchELCExpirySuspensionStart);
            container.Add(AdsiAttributeNames.MsExchELCExpirySuspensionEnd);

            // Features
            container.Add("msExchMailboxTemplateLink");
            container.Add("msExchELCMailboxFlags");

            // Storage quotas
            container.Add("mDBUseDefaults");
            container.Add("mDBStorageQuota");
            container.Add("mDBOverQuotaLimit");
            container.Add("mDBOverHardQuotaLimit");

            // Use database defaults
            container.Add("deletedItemFlags");

            // Retain deleted items for
            container.Add("garbageCollPeriod");

            // OWAMailboxFeature
            container.Add("protocolSettings");
            container.Add("msExchOWAPolicy");

            // ActiceSyncFeature
            container.Add(AdsiAttributeNames.MsExchOmaAdminWirelessEnable);
            container.Add("msExchMobileMailboxPolicyLink");

            // UMFeature
            container.Add("msExchUMEnabledFlags");
            container.Add("msExchUMListInDirectorySearch");
            container.Add("msExchUMEnabledFlags2");
            container.Add("msExchUMOperatorNumber");
            container.Add("msExchUMTemplateLink");
            container.Add("msExchUMRecipientDialPlanLink");
        }

        #endregion

        #region Private members

        /// <summary>
        /// Fills StorageQuotasInternal in two independent parts, quota limits and deleted-item
        /// retention. When mDBUseDefaults is true, the database quotas are copied into the
        /// DefaultValue properties and the explicit limits are not read. Otherwise the three mDB
        /// limit attributes are read as explicit limits and cross-checked, and any mismatch is
        /// added as an operation warning rather than raised as an error.
        /// </summary>
        private void PopulateStorageQuotasSettings()
        {
            AdmExchangeStorageQuotas storageQuotas
                = ((AdmExchangeMailboxParameters)this.MailParameters).StorageQuotasInternal;

            storageQuotas.UseDatabaseQuotaDefaults = AdsiHelper.GetAttributeValue<bool>(TargetObjectAsPropertyList,
                "mDBUseDefaults", false);

            if (storageQuotas.UseDatabaseQuotaDefaults)
            {
                if (this.mailboxDatabase != null)
                {
                    storageQuotas.IssueWarningQuotaDefaultValue = this.mailboxDatabase.IssueWarningQuota;
                    storageQuotas.ProhibitSendQuotaDefaultValue = this.mailboxDatabase.ProhibitSendQuota;
                    storageQuotas.ProhibitSendReceiveQuotaDefaultValue
                        = this.mailboxDatabase.ProhibitSendReceiveQuota;
                }
            }
            else
            {
                // Each explicit limit is read through GetSizeKBValueFromProperty with the bounds 0
                // and int.MaxValue passed in; the checks below skip any limit that comes back
                // null.
                storageQuotas.IssueWarningQuotaInternal = this.GetSizeKBValueFromProperty("mDBStorageQuota",
                    ExchangeParameterNames.IssueWarningQuota, 0, int.MaxValue);
                storageQuotas.ProhibitSendQuotaInternal = this.GetSizeKBValueFromProperty("mDBOverQuotaLimit",
                    ExchangeParameterNames.ProhibitSendQuota, 0, int.MaxValue);
                storageQuotas.ProhibitSendReceiveQuotaInternal = this.GetSizeKBValueFromProperty("mDBOverHardQuotaLimit",
                    ExchangeParameterNames.ProhibitSendReceiveQuota, 0, int.MaxValue);
            }

            // Warnings follow the order IssueWarning <= ProhibitSend <= ProhibitSendReceive, and
            // equal values never warn. ProhibitSendReceive is compared with ProhibitSend when that
            // is set and falls back to IssueWarning only when it is not. For example,
            // ProhibitSendReceive 100 MB, ProhibitSend 200 MB and IssueWarning 50 MB add exactly
            // one warning.
            if (!storageQuotas.UseDatabaseQuotaDefaults)
            {
                // Check ProhibitSendReceive vs ProhibitSend quota
                if (storageQuotas.ProhibitSendReceiveQuotaInternal != null)
                {
                    if (storageQuotas.ProhibitSendQuotaInternal != null)
                    {
                        if (storageQuotas.ProhibitSendReceiveQuotaInternal.TotalSize <
                            storageQuotas.ProhibitSendQuotaInternal.TotalSize)
                        {
                            string message = string.Format(
                                CultureInfo.CurrentCulture,
                                AdsiStrings.WarningPropertyGreaterAnotherTemplate,
                                    ExchangeParameterNames.ProhibitSendReceiveQuota,
                                    ExchangeParameterNames.ProhibitSendQuota,
                                storageQuotas.ProhibitSendReceiveQuotaInternal.ToExactString(),
                                storageQuotas.ProhibitSendQuotaInternal.ToExactString());

                            this.Operation.AddWarning(message);
                        }
                    }
                    else if (storageQuotas.IssueWarningQuotaInternal != null)
                    {
                        if (storageQuotas.ProhibitSendReceiveQuotaInternal.TotalSize <
                            storageQuotas.IssueWarningQuotaInternal.TotalSize)
                        {
                            string message = string.Format(
                                CultureInfo.CurrentCulture,
                                AdsiStrings.WarningPropertyGreaterAnotherTemplate,
                                ExchangeParameterNames.ProhibitSendReceiveQuota,
                                ExchangeParameterNames.IssueWarningQuota,
                                storageQuotas.ProhibitSendReceiveQuotaInternal.ToExactString(),
                                storageQuotas.IssueWarningQuotaInternal.ToExactString());

                            this.Operation.AddWarning(message);
                        }
                    }
                }

                // Check ProhibitSend vs IssueWarning quota
                if (storageQuotas.ProhibitSendQuotaInternal != null &&
                    storageQuotas.IssueWarningQuotaInternal != null)
                {
                    if (storageQuotas.ProhibitSendQuotaInternal.TotalSize <
                        storageQuotas.IssueWarningQuotaInternal.TotalSize)
                    {
                        string message = string.Format(
                            CultureInfo.CurrentCulture,
                            AdsiStrings.WarningPropertyGreaterAnotherTemplate,
                            ExchangeParameterNames.ProhibitSendQuota,
                            ExchangeParameterNames.IssueWarningQuota,
                            storageQuotas.ProhibitSendQuotaInternal.ToExactString(),
                            storageQuotas.IssueWarningQuotaInternal.ToExactString());

                        this.Operation.AddWarning(message);
                    }
                }
            }

            // DeletedItemRetentionValue
            storageQuotas.RetainDeletedItemsUntilBackup = false;
            // A missing deletedItemFlags reads as 0. RetainDeletedItemsUntilBackup was reset to
            // false just above, so it ends up true only for the UntilBackup value.
            DeletedItemRetentionValue deletedItemsFlags = (DeletedItemRetentionValue)
                AdsiHelper.GetAttributeValue<int>(TargetObjectAsPropertyList, "deletedItemFlags", 0);

            // For DatabaseDefaults the retention days come only from the database and are
            // truncated to whole days, so 14.9 days becomes 14; with no database, both default
            // values stay unset.
            if (deletedItemsFlags == DeletedItemRetentionValue.DatabaseDefaults)
            {
                storageQuotas.UseDatabaseRetentionDefaults = true;
                if (this.mailboxDatabase != null)
                {
                    if (this.mailboxDatabase.DeletedItemRetention != null)
                    {
                        storageQuotas.RetainDeletedItemsForDefaultValue =
                            (int)this.mailboxDatabase.DeletedItemRetention.Value.TotalDays;
                    }
                    storageQuotas.DeletedItemRetentionDefaultValue = this.mailboxDatabase.RetentionValue;
                }
            }
            else
            {
                storageQuotas.UseDatabaseRetentionDefaults = false;

                int? garbageCollPeriod = GetPositiveIntValueFromProperty(
                    "garbageCollPeriod", ExchangeParameterNames.DeletedItemsRetentionPeriod);

                if (garbageCollPeriod != null)
                {
                    // Dividing by 60*60*24 = 86400 with integer division gives whole days, so
                    // 1209600 becomes 14 and 100000 becomes 1.
                    storageQuotas.RetainDeletedItemsForInternal = garbageCollPeriod.Value / (60 * 60 * 24);
                }
                else if (this.mailboxDatabase != null)
                {
                    if (this.mailboxDatabase.DeletedItemRetention != null)
                    {
                        storageQuotas.RetainDeletedItemsForDefaultValue =
                            (int)this.mailboxDatabase.DeletedItemRetention.Value.TotalDays;
                    }
                }

                // UntilBackup is not the DatabaseDefaults value, so it also goes through the
                // explicit-period handling above before this flag is set.
                if (deletedItemsFlags == DeletedItemRetentionValue.UntilBackup)
                {
                    storageQuotas.RetainDeletedItemsUntilBackup = true;
                }
            }
        }

        private void PopulateOwaMailboxFeature(
            AdmExchangeMailboxOwaFeature owaFeature, 
            ProtocolSettingsCollection protocolsSettings)
        {
            // Exchange 2010 and later are checked against the OWA protocol entry and earlier
            // versions against HTTP; no other protocol entry affects Enabled.
            if (this.MailParameters.ExchangeVersion >= AdmExchangeServerVersion.Exchange2010)
            {
                owaFeature.Enabled = protocolsSettings.IsProtocolEnabled("OWA");
            }
            else
            {
                owaFeature.Enabled = protocolsSettings.IsProtocolEnabled("HTTP");
            }
        }

        private void PopulateActiveSyncFeature(AdmExchangeMailboxActiveSyncFeature activeSyncFeature)
        {
            // ActiveSync counts as enabled when none of the AirSyncDisabled bits are set in the
            // wireless-enable attribute; a missing attribute reads as 0 and so counts as enabled.
            MobileFeaturesEnabled mobileFeaturesEnabled = (MobileFeaturesEnabled)AdsiHelper.GetAttributeValue<int>(
                                                                TargetObjectAsPropertyList,
                                                                AdsiAttributeNames.MsExchOmaAdminWirelessEnable,
                                                                0);

            activeSyncFeature.Enabled
                = (mobileFeaturesEnabled & MobileFeaturesEnabled.AirSyncDisabled)
                    == MobileFeaturesEnabled.None;

            string activeSyncPolicyDN = AdsiHelper.GetAttributeValue<string>(TargetObjectAsPropertyList,
                "msExchMobileMailboxPolicyLink", null);

            // An empty or missing policy link falls back to the organization's default mobile
            // policy; if there is none, PolicyInternal is left unset.
            if (string.IsNullOrEmpty(activeSyncPolicyDN))
            {
                activeSyncPolicyDN = GetDefaultActiveSyncPolicyDN(this.Operation);
            }

            if (!string.IsNullOrEmpty(activeSyncPolicyDN))
            {
                activeSyncFeature.PolicyInternal = AdmExchangeMailParametersBuilder.CreateObjectReferenceFromDN(
                    activeSyncPolicyDN, ExchangeConfigurationObjectReferenceType.MobileMailboxPolicy);
            }
        }

        /// <summary>
        /// Returns the DN of the first policy marked as default in the list from
        /// GetMobileDevicesPolicies(true), or null when that list is null or holds no default
        /// policy.
        /// </summary>
        private static string GetDefaultActiveSyncPolicyDN(ExchangeOperation operation)
        {
            var policies = operation.ExchangeOrganization.GetMobileDevicesPolicies(true);
            if (policies != null)
            {
                foreach (MobileDevicesMailboxPolicy policy in policies)
                {
                    if (policy.IsDefaultPolicy)
                        return policy.DN.ToString();
                }
            }

            return null;
        }

        private void PopulateUnifiedMessagingFeature(AdmExchangeMailboxUnifiedMessagingFeature umFeature)
        {
            // msExchUMEnabledFlags is decoded as masks: 1 for Enabled, 2 for FaxEnabled, 256 for
            // anonymous messages and 512 for speech recognition. A value of 771 (1+2+256+512)
            // turns all four on, and a missing attribute reads as 0 and turns them all off.
            int msExchUMEnabledFlags = AdsiHelper.GetAttributeValue<int>(
                TargetObjectAsPropertyList,
                "msExchUMEnabledFlags",
                0);
            umFeature.Enabled = (msExchUMEnabledFlags & 1) != 0;

            // Calls from non-users default to search-enabled; only an
            // msExchUMListInDirectorySearch value of exactly 0 changes this to none, so a missing
            // attribute or any non-zero value keeps the default.
            umFeature.AllowUMCallsFromNonUsersFlag = ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_SEARCHENABLED;
            int? msExchUMListInDirectorySearch = AdsiHelper.GetAttributeValue<int?>(
                TargetObjectAsPropertyList, 
                "msExchUMListInDirectorySearch",
                null);
            if (msExchUMListInDirectorySearch != null && msExchUMListInDirectorySearch.Value == 0)
            {
                umFeature.AllowUMCallsFromNonUsersFlag = ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_ENUM.ADM_EXCHANGE_ALLOWUMCALLSFROMNONUSERSFLAG_NONE;
            }
            umFeature.AnonymousCallersCanLeaveMessages =
                (msExchUMEnabledFlags & 256) != 0;

            umFeature.AutomaticSpeechRecognitionEnabled =
                (msExchUMEnabledFlags & 512) != 0;

            UMMailboxPolicy mailboxPolicy = null;
            string policyDN = AdsiHelper.GetAttributeValue<string>(TargetObjectAsPropertyList,
                "msExchUMTemplateLink", null);
            // The UM policy is looked up by the leaf value of its DN; when the organization has no
            // policy with that name, a reference carrying only the name as UnknownObjectId is kept
            // so the link is still reported.
            if (!string.IsNullOrEmpty(policyDN))
            {
                DN dtePolicyDN = new DN(policyDN);
                string policyName = dtePolicyDN.Leaf.Value;
                mailboxPolicy = this.Operation.ExchangeOrganization.GetUMMailboxPolicy(policyName);

                if (mailboxPolicy != null)
                {
                    umFeature.PolicyInternal = mailboxPolicy.BuildObjectReference();
                }
                else
                {
                    umFeature.PolicyInternal = new AdmExchangeConfigurationObjectReference(
                        ExchangeConfigurationObjectReferenceType.UMMailboxPolicy)
                        {
                            UnknownObjectId = policyName
                        };
                }
            }

            if (this.MailParameters.EmailAddressesInternal != null)
            {
                AdmExchangeUMProxyAddress primaryAddress;
                AdmExchangeUMProxyAddress[] addresses;
                this.MailParameters.EmailAddressesInternal.ExtractUMAddresses(out primaryAddress,
                    out addresses);

                // The primary UM address's Extension goes into one of three properties chosen by
                // the dial plan URI type; any other URI type, a missing primary address or an
                // unresolved policy leaves all three unset.
                if (primaryAddress != null && mailboxPolicy != null)
                {
                    switch (mailboxPolicy.DialPlan.UriType)
                    {
                        case ADM_UM_URI_TYPE_ENUM.adm_um_uri_type_telephone_extension:
                            umFeature.ExtensionNumberInternal = primaryAddress.Extension;
                            break;
                        case ADM_UM_URI_TYPE_ENUM.adm_um_uri_type_e164:
                            umFeature.E164AddressInternal = primaryAddress.Extension;
                            break;
                        case ADM_UM_URI_TYPE_ENUM.adm_um_uri_type_sip_name:
                            umFeature.SipResourceIdentifierInternal = primaryAddress.Extension;
                            break;
                    }
                }

                if (addresses != null)
                {
                    // The remaining UM addresses become a modification collection;
                    // OverrideOldValues is set before Init fills it from the extracted addresses.
                    AdmExchangeUMProxyAddressModificationCollection extensions
                        = new AdmExchangeUMProxyAddressModificationCollection();
                    extensions.OverrideOldValues = true;
                    extensions.Init(addresses);
                    umFeature.ExtensionsInternal = extensions;
                }
            }

            umFeature.FaxEnabled =
                (msExchUMEnabledFlags & 2) != 0;

            // The default of -1 has every bit set, so when msExchUMEnabledFlags2 is missing,
            // CallAnsweringRulesEnabled reads as true.
            UMMailboxEnabledFlags2 umEnabledFlags2
                = (UMMailboxEnabledFlags2)AdsiHelper.GetAttributeValue<int>(
                    TargetObjectAsPropertyList, AdsiAttributeNames.MsExchUMEnabledFlags2,
                    -1);

            umFeature.CallAnsweringRulesEnabled =
                (umEnabledFlags2 & UMMailboxEnabledFlags2.PersonalAutoAttendantEnabled)
                != 0;

            umFeature.OperatorNumber = AdsiHelper.GetAttributeValue<string>(TargetObjectAsPropertyList,
                "msExchUMOperatorNumber", null);

            string dialPlanDN = AdsiHelper.GetAttributeValue<string>(TargetObjectAsPropertyList,
                "msExchUMRecipientDialPlanLink", null);
            // A dial plan link that cannot be parsed as a DN is stored as the raw string rather
            // than failing the whole build.
            if (!string.IsNullOrEmpty(dialPlanDN))
            {
                try
                {
                    umFeature.DialPlanInternal = new DN(dialPlanDN).Leaf.Value;
                }
                catch (InvalidDNException)
                {
                    umFeature.DialPlanInternal = dialPlanDN;
                }
            }

            // Lockout status is always reported as none here; it is not read from any attribute.
            umFeature.LockedOutInternal = ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM.adm_exchange_umlockoutstatus_none;
        }

        /// <summary>
        /// Enabled comes from the POP3 protocol entry, and the remaining values come from its
        /// settings record, which may be null.
        /// </summary>
        private static void PopulatePop3Feature(
            AdmExchangeMailboxPop3Feature pop3Feature, 
            ProtocolSettingsCollection protocolsSettings)
        {
            pop3Feature.Enabled = protocolsSettings.IsProtocolEnabled("POP3");
            var settings = protocolsSettings.GetSettings("POP3", false);
            PopulateProtocolFeature(pop3Feature, settings);
        }

        private static void PopulateImapFeature(
            AdmExchangeMailboxImapFeature imapFeature, 
            ProtocolSettingsCollection protocolsSettings)
        {
            // Same steps as the POP3 feature, using the IMAP4 protocol entry and its settings
            // record.
            imapFeature.Enabled = protocolsSettings.IsProtocolEnabled("IMAP4");
            var settings = protocolsSettings.GetSettings("IMAP4", false);
            PopulateProtocolFeature(imapFeature, settings);
        }

        private static void PopulateProtocolFeature(
            AdmExchangeMailboxProtocolFeatureBase protocolFeature, ProtocolSettings protocolSettings)
        {
            // Defaults are assigned first, so a null settings record still gives
            // UseProtocolDefault true and best-body-format retrieval.
            protocolFeature.UseProtocolDefault = true;

            // Set default value which is also set by Exchange when creates relevant feature object
            protocolFeature.MessagesRetrievalMimeFormat
                = ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM
                    .adm_exchange_mimemessagesretrievaltype_bestbodyformat;
            if (protocolSettings != null)
            {
                protocolFeature.UseProtocolDefault = protocolSettings.GetValueAsBoolean(
                    1, true);

                int rtfInt = protocolSettings.GetValueAsInt32(
                    8, 5);
                // With settings present, entry 8 (default 5) becomes the MIME format only in the
                // range 0 to 6; for example, 9 or -1 leaves best body format in place.
                if (rtfInt >= 0 &&
                    rtfInt <= 6)
                {
                    protocolFeature.MessagesRetrievalMimeFormat =
                        (ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM)rtfInt;
                }
            }
        }

        private void PopulateRetentionHoldFeature(AdmExchangeMailboxRetentionHoldFeature retentionHoldFeature)
        {
            const int ExpirationSuspendedFlag = 1;
            // Retention hold uses bit value 1 of the same ELC flags whose bit value 2 picks the
            // policy kind in BuildMailParameters, so flags 3 mean both a retention policy and an
            // active hold.
            int elcMailboxFlags = AdsiHelper.GetAttributeValue<int>(
                TargetObjectAsPropertyList, AdsiAttributeNames.MsExchELCMailboxFlags, 0);

            retentionHoldFeature.Enabled =
                (elcMailboxFlags & ExpirationSuspendedFlag) == ExpirationSuspendedFlag;

            DateTime? startDate = AdsiHelper.GetAttributeValue<DateTime?>(
                this.TargetObjectAsPropertyList, AdsiAttributeNames.MsExchELCExpirySuspensionStart, null);
            if (startDate != null)
            {
                // Start and end dates are converted to local time and assigned only when present,
                // so a missing attribute leaves that date unassigned on the feature.
                retentionHoldFeature.StartDate = startDate.Value.ToLocalTime();
            }

            DateTime? endDate = AdsiHelper.GetAttributeValue<DateTime?>(
                this.TargetObjectAsPropertyList, AdsiAttributeNames.MsExchELCExpirySuspensionEnd, null);
            if(endDate != null)
            {
                retentionHoldFeature.EndDate = endDate.Value.ToLocalTime();
            }
        }

        #endregion
    }
}
