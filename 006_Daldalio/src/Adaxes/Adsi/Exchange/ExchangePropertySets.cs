/*
 * Keeps fixed catalogues of Exchange-related directory attribute names. Feature and settings
 * groups map each name to a Guid taken from AttributeGuids, and three plain name lists are exposed
 * read-only for resets on mail disable, mailbox disable and removal of Exchange properties. Every
 * group map and AllProperties compare names with OrdinalIgnoreCase, so lookups ignore letter case.
 * Static field initializers build the group maps and lists once. AllProperties is built on first
 * access by merging all group maps and then adding names that belong to no group, and it is cached
 * behind a lock. The Guid array properties copy map values into a new array on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Ldap;

#pragma warning disable 618

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Holds only static data and has no instance state. The type initializer fills every field
    /// below before any member can be reached, so the lazy builder of AllProperties can read each
    /// group map without further checks. An exception from any of those initializers, such as a
    /// duplicate key in a collection initializer, surfaces as a TypeInitializationException on
    /// first use of any member.
    /// </summary>
    internal static class ExchangePropertySets
    {
        /// <summary>
        /// Wraps the mail-disable list with AsReadOnly. Callers can enumerate the names in their
        /// listed order but cannot add, remove or replace entries through the returned
        /// ReadOnlyCollection; mutating calls made through IList throw NotSupportedException.
        /// </summary>
        public static IEnumerable<string> PropertiesToResetOnMailDisable => propertiesToResetOnMailDisable.AsReadOnly();

        /// <summary>
        /// Backed by its own list, separate from the mail-disable one. Names such as reportToOwner
        /// and msExchExpansionServerName appear only in the mail-disable list, so an attribute
        /// meant to be reset in both cases must be written into both lists.
        /// </summary>
        public static IEnumerable<string> PropertiesToResetOnMailboxDisable => propertiesToResetOnMailboxDisable.AsReadOnly();

        /// <summary>
        /// Exposes the list whose selection rules are described in the note above its declaration.
        /// As with the other two, the wrapper reads the live list, so order and contents are
        /// exactly as written there.
        /// </summary>
        public static IEnumerable<string> PropertiesToResetOnRemoveExchangeProps => propertiesToResetOnRemoveExchangeProps.AsReadOnly();


        #region Properties Dictionaties

        /// <summary>
        /// Groups 24 general recipient attributes keyed by LDAP display name with case-insensitive
        /// comparison, so "MAILNICKNAME" and "mailNickname" find the same Guid. The collection
        /// initializer calls Add for each pair, so two keys that differ only in case would throw
        /// while the type initializes. Every key in a group map must therefore be unique under that
        /// comparison.
        /// </summary>
        private static readonly Dictionary<string, Guid> generalProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "mailNickname", AttributeGuids.MailNickname },
            { "displayNamePrintable", AttributeGuids.DisplayNamePrintable },
            { "extensionAttribute1", AttributeGuids.ExtensionAttribute1 },
            { "extensionAttribute10", AttributeGuids.ExtensionAttribute10 },
            { "extensionAttribute11", AttributeGuids.ExtensionAttribute11 },
            { "extensionAttribute12", AttributeGuids.ExtensionAttribute12 },
            { "extensionAttribute13", AttributeGuids.ExtensionAttribute13 },
            { "extensionAttribute14", AttributeGuids.ExtensionAttribute14 },
            { "extensionAttribute15", AttributeGuids.ExtensionAttribute15 },
            { "extensionAttribute2", AttributeGuids.ExtensionAttribute2 },
            { "extensionAttribute3", AttributeGuids.ExtensionAttribute3 },
            { "extensionAttribute4", AttributeGuids.ExtensionAttribute4 },
            { "extensionAttribute5", AttributeGuids.ExtensionAttribute5 },
            { "extensionAttribute6", AttributeGuids.ExtensionAttribute6 },
            { "extensionAttribute7", AttributeGuids.ExtensionAttribute7 },
            { "extensionAttribute8", AttributeGuids.ExtensionAttribute8 },
            { "extensionAttribute9", AttributeGuids.ExtensionAttribute9 },
            { "msExchHideFromAddressLists", AttributeGuids.MsExchHideFromAddressLists },
            { "mAPIRecipient", AttributeGuids.MAPIRecipient },
            { "reportToOriginator", AttributeGuids.ReportToOriginator },
            { "reportToOwner", AttributeGuids.ReportToOwner },
            { "oOFReplyToOriginator", AttributeGuids.OOFReplyToOriginator },
            { "msExchExpansionServerName", AttributeGuids.MsExchExpansionServerName },
 	 	    { "msExchResourceCapacity", AttributeGuids.MsExchResourceCapacity }
        };

        /// <summary>
        /// Mixes names prefixed "adm-" with ordinary directory names. The maps treat both kinds
        /// alike as plain string keys, and BuildAllProperties merges them into AllProperties the
        /// same way.
        /// </summary>
        private static readonly Dictionary<string, Guid> emailAddressesProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"proxyAddresses", AttributeGuids.ProxyAddresses},
            {"adm-MsExchEmailAddressPolicyEnabled", AttributeGuids.AdmMsExchEmailAddressPolicyEnabled},
            {"targetAddress", AttributeGuids.TargetAddress}
        };

        /// <summary>
        /// This and the next three maps each hold one entry, so SendAsPropertiesGuids,
        /// SendOnBehalfPropertiesGuids, MailboxRightsPropertiesGuids and MailTipPropertiesGuids
        /// each return a one-element array.
        /// </summary>
        private static readonly Dictionary<string, Guid> sendAsProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "adm-MsExchSendAs", AttributeGuids.AdmMsExchSendAs }
        };

        private static readonly Dictionary<string, Guid> sendOnBehalfProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "publicDelegates", AttributeGuids.PublicDelegates }
        };

        private static readonly Dictionary<string, Guid> mailboxRightsProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "msExchMailboxSecurityDescriptor", AttributeGuids.MsExchMailboxSecurityDescriptor }
        };

        private static readonly Dictionary<string, Guid> mailTipProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "msExchSenderHintTranslations", AttributeGuids.MsExchSenderHintTranslations }
        };
        
        /// <summary>
        /// Lists three delivery attributes. altRecipient, deliverAndRedirect and msExchRecipLimit
        /// also appear by name in all three reset lists, which hold strings only and take no Guid
        /// from this map.
        /// </summary>
        private static readonly Dictionary<string, Guid> deliveryOptionsProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"altRecipient", AttributeGuids.AltRecipient},
            {"deliverAndRedirect", AttributeGuids.DeliverAndRedirect},
            {"msExchRecipLimit", AttributeGuids.MsExchRecipLimit}
        };

        /// <summary>
        /// Holds three restriction attributes. The related dLMemSubmitPerms and dLMemRejectPerms
        /// are not in this group and reach AllProperties only through the direct Add calls in
        /// BuildAllProperties, so MessageDeliveryRestrictionsPropertiesGuids does not include them.
        /// </summary>
        private static readonly Dictionary<string, Guid> messageDeliveryRestrictionsProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"authOrig", AttributeGuids.AuthOrig},
            {"unauthOrig", AttributeGuids.UnauthOrig},
            {"msExchRequireAuthToSendTo", AttributeGuids.MsExchRequireAuthToSendTo}
        };

        /// <summary>
        /// Four moderation attributes. None of these names appears in any reset list, so they are
        /// absent from those name sets while AllProperties still maps them.
        /// </summary>
        private static readonly Dictionary<string, Guid> messageModerationProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"msExchEnableModeration", AttributeGuids.MsExchEnableModeration},
            {"msExchModeratedByLink", AttributeGuids.MsExchModeratedByLink},
            {"msExchBypassModerationLink", AttributeGuids.MsExchBypassModerationLink},
            {"msExchModerationFlags", AttributeGuids.MsExchModerationFlags}
        };

        /// <summary>
        /// Two size limits; both names also appear in all three reset lists.
        /// </summary>
        private static readonly Dictionary<string, Guid> messageSizeRestrictionsProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"submissionContLength", AttributeGuids.SubmissionContLength},
            {"delivContLength", AttributeGuids.DelivContLength}
        };

        /// <summary>
        /// Six quota-related attributes, returned together by MailboxQuotasPropertiesGuids. All six
        /// are also in the mailbox-disable and remove lists, but none is in the mail-disable list.
        /// </summary>
        private static readonly Dictionary<string, Guid> mailboxQuotasProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"mDBUseDefaults", AttributeGuids.MDBUseDefaults},
            {"mDBStorageQuota", AttributeGuids.MDBStorageQuota},
            {"mDBOverQuotaLimit", AttributeGuids.MDBOverQuotaLimit},
            {"mDBOverHardQuotaLimit", AttributeGuids.MDBOverHardQuotaLimit},
            {"garbageCollPeriod", AttributeGuids.GarbageCollPeriod},
            {"deletedItemFlags", AttributeGuids.DeletedItemFlags}
        };

        /// <summary>
        /// Four policy link attributes. msExchMailboxTemplateLink and msExchRBACPolicyLink are also
        /// reset by name on mailbox disable, while the sharing and address-book policy links are in
        /// no reset list.
        /// </summary>
        private static readonly Dictionary<string, Guid> mailboxPoliciesProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"msExchMailboxTemplateLink", AttributeGuids.MsExchMailboxTemplateLink},
            {"msExchSharingPolicyLink", AttributeGuids.MsExchSharingPolicyLink },
            {"msExchRBACPolicyLink", AttributeGuids.MsExchRBACPolicyLink },
            {"msExchAddressBookPolicyLink", AttributeGuids.MsExchAddressBookPolicyLink }
        };

        /// <summary>
        /// Ten UM entries, mixing "adm-" names with directory ones; msExchUMTemplateLink,
        /// msExchUMOperatorNumber and msExchUMListInDirectorySearch are the only directory names
        /// here. The other UM directory attributes, such as the enabled flags, PIN checksum, dial
        /// plan link, spoken name, codecs and DTMF map, are added directly in BuildAllProperties
        /// and are absent from UMFeaturePropertiesGuids.
        /// </summary>
        private static readonly Dictionary<string, Guid> umFeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"adm-MsExchUMEnabled", AttributeGuids.AdmMsExchUMEnabled},
            {"adm-MsExchUMResetPinParams", AttributeGuids.AdmMsExchUMResetPinParams},
            {"msExchUMTemplateLink", AttributeGuids.MsExchUMTemplateLink},
            {"msExchUMOperatorNumber", AttributeGuids.MsExchUMOperatorNumber},
            {"adm-MsExchUMExtentions", AttributeGuids.AdmMsExchUMExtentions},
            {"adm-MsExchUMAutoSpeechRecognitionEnabled", AttributeGuids.AdmMsExchUMAutoSpeechRecognitionEnabled},
            {"msExchUMListInDirectorySearch", AttributeGuids.MsExchUMListInDirectorySearch},
            {"adm-MsExchUMFaxEnabled", AttributeGuids.AdmMsExchUMFaxEnabled},
            {"adm-MsExchUMAnonymousCanLeaveMessages", AttributeGuids.AdmMsExchUMAnonymousCanLeaveMessages},
            {"adm-MsExchUMCallAnswerRulesEnabled", AttributeGuids.AdmMsExchUMCallAnswerRulesEnabled}
        };

        /// <summary>
        /// Shares msExchMobileMailboxPolicyLink and adm-MsExchMobileDevices with the Outlook app
        /// group. Each map keeps its own entries, so ActiveSyncFeaturePropertiesGuids and
        /// OutlookAppFeatureProperties both include those two Guids.
        /// </summary>
        private static readonly Dictionary<string, Guid> activeSyncFeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"adm-MsExchActiveSyncEnabled", AttributeGuids.AdmMsExchActiveSyncEnabled},
            {"msExchMobileMailboxPolicyLink", AttributeGuids.MsExchMobileMailboxPolicyLink},
            {"adm-MsExchMobileDevices", AttributeGuids.AdmMsExchMobileDevices}
        };

        /// <summary>
        /// Its two shared keys are skipped when BuildAllProperties merges it, because the
        /// ActiveSync group is merged one call earlier. Both maps take those values from the same
        /// AttributeGuids members, so the skip changes nothing in AllProperties.
        /// </summary>
        private static readonly Dictionary<string, Guid> outlookAppFeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"adm-MsExchOutlookAppEnabled", AttributeGuids.AdmMsExchOutlookAppEnabled},
            {"msExchMobileMailboxPolicyLink", AttributeGuids.MsExchMobileMailboxPolicyLink},
            {"adm-MsExchMobileDevices", AttributeGuids.AdmMsExchMobileDevices}
        };

        /// <summary>
        /// Four archive entries. msExchArchiveGUID is not part of the group and is added on its own
        /// in BuildAllProperties.
        /// </summary>
        private static readonly Dictionary<string, Guid> archiveFeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "adm-MsExchArchiveEnabled", AttributeGuids.AdmMsExchArchiveEnabled },
            { "msExchArchiveName", AttributeGuids.MsExchArchiveName },
            { "msExchArchiveQuota", AttributeGuids.MsExchArchiveQuota },
            { "msExchArchiveWarnQuota", AttributeGuids.MsExchArchiveWarnQuota }
        };

        private static readonly Dictionary<string, Guid> mapiFeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"adm-MsExchMapiEnabled", AttributeGuids.AdmMsExchMapiEnabled}
        };

        private static readonly Dictionary<string, Guid> owaFeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"adm-MsExchOwaEnabled", AttributeGuids.AdmMsExchOwaEnabled},
            {"msExchOWAPolicy", AttributeGuids.MsExchOWAPolicy}
        };

        /// <summary>
        /// The two ELC suspension dates live here. msExchELCMailboxFlags is added directly in
        /// BuildAllProperties and is therefore missing from RetentionHoldFeaturePropertiesGuids.
        /// </summary>
        private static readonly Dictionary<string, Guid> retentionHoldFeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"adm-MsExchRetentionHoldEnabled", AttributeGuids.AdmMsExchRetentionHoldEnabled},
            {"msExchELCExpirySuspensionStart", AttributeGuids.MsExchELCExpirySuspensionStart},
            {"msExchELCExpirySuspensionEnd", AttributeGuids.MsExchELCExpirySuspensionEnd}
        };

        /// <summary>
        /// Six entries, four directory attributes and two "adm-" names; none of them is in any
        /// reset list.
        /// </summary>
        private static readonly Dictionary<string, Guid> litigationHoldFeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"adm-MsExchLitigationHoldEnabled", AttributeGuids.AdmMsExchLitigationHoldEnabled},
            {"msExchLitigationHoldDate", AttributeGuids.MsExchLitigationHoldDate},
            {"msExchLitigationHoldOwner", AttributeGuids.MsExchLitigationHoldOwner},
            {"msExchRetentionComment", AttributeGuids.MsExchRetentionComment},
            {"msExchRetentionURL", AttributeGuids.MsExchRetentionURL},
            {"adm-MsExchLitigationHoldDuration", AttributeGuids.AdmMsExchLitigationHoldDuration}
        };

        /// <summary>
        /// The POP3 map and the IMAP map below are built the same way, with four "adm-" entries
        /// each carrying the same suffixes, so the Pop3 and Imap Guid arrays each have four
        /// elements.
        /// </summary>
        private static readonly Dictionary<string, Guid> pop3FeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"adm-MsExchPop3Enabled", AttributeGuids.AdmMsExchPop3Enabled},
            {"adm-MsExchPop3UseProtocolDefaults", AttributeGuids.AdmMsExchPop3UseProtocolDefaults},
            {"adm-MsExchPop3MsgRetrievalMimeFormat", AttributeGuids.AdmMsExchPop3MsgRetrievalMimeFormat},
            {"adm-MsExchPop3LegacyParameters", AttributeGuids.AdmMsExchPop3LegacyParameters}
        };

        private static readonly Dictionary<string, Guid> imapFeatureProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            {"adm-MsExchImapEnabled", AttributeGuids.AdmMsExchImapEnabled},
            {"adm-MsExchImapUseProtocolDefaults", AttributeGuids.AdmMsExchImapUseProtocolDefaults},
            {"adm-MsExchImapMsgRetrievalMimeFormat", AttributeGuids.AdmMsExchImapMsgRetrievalMimeFormat},
            {"adm-MsExchImapLegacyParameters", AttributeGuids.AdmMsExchImapLegacyParameters}
        };

        /// <summary>
        /// This and the next two maps each hold a single "adm-" entry, so their Guid arrays have
        /// one element each.
        /// </summary>
        private static readonly Dictionary<string, Guid> autoReplyConfigurationProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "adm-MsExchMailboxAutoReplyConfiguration", AttributeGuids.AdmMsExchMailboxAutoReplyConfiguration }
        };

        private static readonly Dictionary<string, Guid> calendarSettingsProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "adm-MsExchMailboxCalendarSettings", AttributeGuids.AdmMsExchMailboxCalendarSettings }
        };

        private static readonly Dictionary<string, Guid> calendarPermissionsProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "adm-MsExchMailboxCalendarPermissions", AttributeGuids.AdmMsExchMailboxCalendarPermissions }
        };

        /// <summary>
        /// Nine delegate and in-policy entries. The comma after the last entry is allowed by C#
        /// collection initializer syntax and adds no entry.
        /// </summary>
        private static readonly Dictionary<string, Guid> resourceBookingDelegatesProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "adm-MsExchResourceDelegates", AttributeGuids.AdmMsExchResourceDelegates },
            { "adm-MsExchForwardRequestsToDelegates", AttributeGuids.AdmMsExchForwardRequestsToDelegates },
            { "adm-MsExchInPolicyRequestsProcessingMode", AttributeGuids.AdmMsExchInPolicyRequestsProcessingMode },
            { "adm-MsExchInPolicyBookFromMode", AttributeGuids.AdmMsExchInPolicyBookFromMode },
            { "adm-MsExchInPolicyBookFrom", AttributeGuids.AdmMsExchInPolicyBookFrom },
            { "adm-MsExchInPolicyRequestFromMode", AttributeGuids.AdmMsExchInPolicyRequestFromMode },
            { "adm-MsExchInPolicyRequestFrom", AttributeGuids.AdmMsExchInPolicyRequestFrom },
            { "adm-MsExchOutPolicyRequestFromMode", AttributeGuids.AdmMsExchOutPolicyRequestFromMode },
            { "adm-MsExchOutPolicyRequestFrom", AttributeGuids.AdmMsExchOutPolicyRequestFrom },
        };

        /// <summary>
        /// Eight booking policy entries, all "adm-" names, so none of them appears in the reset
        /// lists, which contain directory names only.
        /// </summary>
        private static readonly Dictionary<string, Guid> resourceBookingPoliciesProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "adm-MsExchAllowRecurringMeetings", AttributeGuids.AdmMsExchAllowRecurringMeetings },
            { "adm-MsExchAllowConflicts", AttributeGuids.AdmMsExchAllowConflicts },
            { "adm-MsExchScheduleOnlyDuringWorkHours", AttributeGuids.AdmMsExchScheduleOnlyDuringWorkHours },
            { "adm-MsExchEnforceSchedulingHorizon", AttributeGuids.AdmMsExchEnforceSchedulingHorizon },
            { "adm-MsExchBookingWindowInDays", AttributeGuids.AdmMsExchBookingWindowInDays },
            { "adm-MsExchMaximumDurationInMinutes", AttributeGuids.AdmMsExchMaximumDurationInMinutes },
            { "adm-MsExchMeetingOrganizerReply", AttributeGuids.AdmMsExchMeetingOrganizerReply },
            { "adm-MsExchSendOrganizerInfoOnRequestDeclined", AttributeGuids.AdmMsExchSendOrganizerInfoOnRequestDeclined }
        };

        /// <summary>
        /// Seven calendar processing entries; this is the last group map and the last one merged by
        /// BuildAllProperties.
        /// </summary>
        private static readonly Dictionary<string, Guid> resourceCalendarSettingsProperties = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase)
        {
            { "adm-MsExchDeleteAttachments", AttributeGuids.AdmMsExchDeleteAttachments },
            { "adm-MsExchDeleteComments", AttributeGuids.AdmMsExchDeleteComments },
            { "adm-MsExchDeleteSubject", AttributeGuids.AdmMsExchDeleteSubject },
            { "adm-MsExchDeleteNonCalendarItems", AttributeGuids.AdmMsExchDeleteNonCalendarItems },
            { "adm-MsExchAddOrganizerToSubject", AttributeGuids.AdmMsExchAddOrganizerToSubject },
            { "adm-MsExchRemovePrivateProperty", AttributeGuids.AdmMsExchRemovePrivateProperty },
            { "adm-MsExchTentativePendingApproval", AttributeGuids.AdmMsExchTentativePendingApproval }
        };

        #endregion


        /// <summary>
        /// Holds plain names without Guids, in the order callers will enumerate them. A List
        /// performs no duplicate or case check, so a repeated name would be yielded twice. Names
        /// here need not exist in any group map; dLMemSubmitPerms and msExchUMAudioCodec2, for
        /// example, are mapped only through the direct Add calls of BuildAllProperties.
        /// </summary>
        private static readonly List<string> propertiesToResetOnMailDisable = new List<string>()
        {
            "authOrig",                         // Message Delivery Restrictions: Require that all senders are authenticated
            "dLMemSubmitPerms",                 // Message Delivery Restrictions: Only from
            "showInAddressBook",
            "mailNickname",
            "msExchUMAudioCodec",
            "deliverAndRedirect",
            "proxyAddresses",
            "msExchUserAccountControl",
            "altRecipient",
            "publicDelegates",                  // Send-on-Behalf Rights
            "msExchHideFromAddressLists",       // Hide from Exchange address book
            "internetEncoding",
            "legacyExchangeDN",
            "delivContLength",
            "submissionContLength",
            "mAPIRecipient",
            "msExchPoliciesExcluded",           // Excluded Policies
            "msExchPoliciesIncluded",           // Included Policies
            "protocolSettings",
            "targetAddress",                    // External E-mail Address
            "msExchRecipientDisplayType",
            "msExchRecipLimit",
            "msExchRecipientTypeDetails",
            "unauthOrig",
            "dLMemRejectPerms",
            "msExchRequireAuthToSendTo",
            "msExchMDBRulesQuota",
            "displayNamePrintable",             // Simple Display Name
            "textEncodedORAddress",             // X.400 E-mail Addresses
            "msExchVersion",
            "msExchUMAudioCodec2",
            "msExchMailboxGuid",

            // Remote Routing Address
            "msExchMailboxMoveTargetMDBLink",
            "msExchMailboxMoveSourceMDBLink",
            "msExchMailboxMoveFlags",
            "msExchMailboxMoveStatus",
            "msExchMailboxMoveRemoteHostName",
            "msExchMailboxMoveBatchName",
            "msExchExpansionServerName",
            "homeMTA",
            "reportToOwner",        
            "reportToOriginator",
            "oOFReplyToOriginator"
        };


        /// <summary>
        /// Covers mailbox-specific attributes that the mail-disable list lacks, such as homeMDB,
        /// the quota values, the UM flag and PIN entries and the archive names. The trailing inline
        /// comments only label entries and do not change the strings.
        /// </summary>
        private static readonly List<string> propertiesToResetOnMailboxDisable = new List<string>()
        {
            "authOrig",                             // Message Delivery Restrictions: Require that all senders are authenticated
            "dLMemSubmitPerms",                     // Message Delivery Restrictions: Only from
            "showInAddressBook",
            "mailNickname",
            "msExchUMAudioCodec",
            "homeMDB",
            "deletedItemFlags",
            "deliverAndRedirect",
            "msExchELCExpirySuspensionEnd",
            "msExchELCExpirySuspensionStart",
            "msExchELCMailboxFlags",
            "proxyAddresses",
            "msExchExternalOOFOptions",
            "msExchMailboxGuid",
            "msExchMailboxSecurityDescriptor",
            "msExchUserAccountControl",
            "altRecipient",
            "publicDelegates",                      // Send-on-Behalf Rights
            "msExchHideFromAddressLists",           // Hide from Exchange address book
            "homeMTA",
            "mDBStorageQuota",
            "internetEncoding",
            "msExchUserCulture",
            "legacyExchangeDN",
            "msExchMailboxTemplateLink",
            "msExchMasterAccountSid",
            "delivContLength",
            "submissionContLength",
            "msExchUseOAB",                         // Use custom server to distribute the offline address book
            "msExchPoliciesExcluded",               // Excluded Policies
            "msExchPoliciesIncluded",               // Included Policies
            "mDBOverQuotaLimit",
            "mDBOverHardQuotaLimit",
            "protocolSettings",
            "targetAddress",                        // External E-mail Address
            "msExchRecipientDisplayType",
            "msExchRecipLimit",
            "msExchRecipientTypeDetails",
            "unauthOrig",
            "dLMemRejectPerms",
            "msExchRequireAuthToSendTo",

            // Resource
            "msExchResourceCapacity",
            "msExchResourceMetaData",
            "msExchResourceSearchProperties",
            "msExchResourceDisplay",

            "garbageCollPeriod",
            "msExchMDBRulesQuota",
            "msExchHomeServerName",                 // Mailbox Store
            "msExchSafeSendersHash",
            "msExchSafeRecipientsHash",
            "displayNamePrintable",                 // Simple Display Name
            "securityProtocol",
            "textEncodedORAddress",
            "mDBUseDefaults",                       // Use mailbox database quota defaults

            // UM
            "msExchUMEnabledFlags",
            "msExchUMOperatorNumber",
            "msExchUMPinChecksum",
            "msExchUMRecipientDialPlanLink",
            "msExchUMSpokenName",
            "msExchUMTemplateLink",

            "msExchVersion",

            // Remote routing address
            "msExchMailboxMoveTargetMDBLink",
            "msExchMailboxMoveSourceMDBLink",
            "msExchMailboxMoveFlags",
            "msExchMailboxMoveStatus",
            "msExchMailboxMoveRemoteHostName",
            "msExchMailboxMoveBatchName",

             // Archiving
            "msExchArchiveGUID",
            "msExchArchiveName",
            "msExchArchiveQuota",
            "msExchArchiveWarnQuota",

            // Filter Spam
            "msExchBlockedSendersHash",

            // Address Book Policy
            "msExchRBACPolicyLink" ,

            // Dumpster
            "msExchDumpsterQuota",
            "msExchDumpsterWarningQuota",

            // Windows Live ID
            "msExchWindowsLiveID"
        };


        // For the sake of the perfomance we manually specify a list of attributes to fetch Exchange-related properties:
        // some Active Directory DC require a little time (about 0.2 sec) to fetch each nonexistent attribute besides Exchange attibutes,
        // and a specification of the ldapDisplayName list can mean a decrease in performance to up to 10 times.
        // 
        // The list includes all attributes that are used in Adaxes and custom scripts. 
        // Probable reason to be added is if script may decide that any of these attributes has been changed, when it actully hasn't been. 
        // If this situation is encountered, the list is to be extended.

        private static readonly List<string> propertiesToResetOnRemoveExchangeProps = new List<string>()
        {
            // General
            "adminDisplayName",
            "altRecipient",
            "authOrig",
            "autoReplyMessage",
            "deletedItemFlags",
            "delivContLength",
            "deliverAndRedirect",
            "displayNamePrintable",
            "dLMemDefault",
            "dLMemRejectPerms",
            "dLMemSubmitPerms",
            "folderPathname",
            "garbageCollPeriod",
            "homeMDB",
            "homeMTA",
            "internetEncoding",
            "legacyExchangeDN",
            "mail",
            "mailNickname",
            "mAPIRecipient",
            "mDBOverHardQuotaLimit",
            "mDBOverQuotaLimit",
            "mDBStorageQuota",
            "mDBUseDefaults",
            "msExchADCGlobalNames",
            "msExchControllingZone",
            "msExchExpansionServerName",
            "msExchFBURL",
            "msExchHideFromAddressLists",
            "msExchHomeServerName",
            "msExchMailboxGuid",
            "msExchMailboxSecurityDescriptor",
            "msExchPoliciesExcluded",
            "msExchPoliciesIncluded",
            "msExchRecipLimit",
            "msExchResourceGUID",
            "protocolSettings",
            "proxyAddresses",
            "publicDelegates",
            "securityProtocol",
            "showInAddressBook",
            "submissionContLength",
            "targetAddress",
            "textEncodedORAddress",
            "unauthOrig",

            // UM
            "msExchUMAudioCodec",

            // UAC            
            "msExchUserAccountControl",   

            // ELC            
            "msExchELCExpirySuspensionEnd",   
            "msExchELCExpirySuspensionStart",   
            "msExchELCMailboxFlags",   
          
            // External OoF options
            "msExchExternalOOFOptions",

            // User Culture
            "msExchUserCulture",

            // Web & Mobile feature
            "msExchMailboxTemplateLink",
            "msExchMasterAccountSid",

            // Email Addresses
            "msExchUseOAB",

            // Message Delivery Restrictions
            "msExchRecipientDisplayType",
            "msExchRecipientTypeDetails",
            "msExchRequireAuthToSendTo",

            // Resources
            "msExchResourceCapacity",
            "msExchResourceMetaData",
            "msExchResourceSearchProperties",
            "msExchResourceDisplay",

            // Filter Spam unlimited quota
            "msExchMDBRulesQuota",

            // Filter Spam hashes            
            "msExchSafeSendersHash",
            "msExchSafeRecipientsHash",

            // Voicemail settings
            "msExchUMEnabledFlags",
            "msExchUMOperatorNumber",
            "msExchUMPinChecksum",
            "msExchUMRecipientDialPlanLink",
            "msExchUMSpokenName",
            "msExchUMTemplateLink",

            // ex2007 specific properties
            "msExchVersion",
            "msExchALObjectVersion",
            "msExchMailboxMoveTargetMDBLink",
            "msExchMailboxMoveSourceMDBLink",
            "msExchMailboxMoveFlags",
            "msExchMailboxMoveStatus",
            "msExchMailboxMoveRemoteHostName",
            "msExchMailboxMoveBatchName",

            // Email Forwarding
            "reportToOwner",
            "reportToOriginator",
            "oOFReplyToOriginator",

            // Archiving
            "msExchArchiveGUID",
            "msExchArchiveName",
            "msExchArchiveQuota",
            "msExchArchiveWarnQuota",

            // Filter Spam for EM Service (blocklist)
            "msExchBlockedSendersHash",

            // Intended Address Book Policy
            "msExchIntendedMailboxPlanLink",

            // Address Book Policy
            "msExchRBACPolicyLink" ,

            // Dumpster
            "msExchDumpsterQuota",
            "msExchDumpsterWarningQuota",

            //Windows live ID
            "msExchWindowsLiveID",

            // Voice message DTMF mapping
            "msExchUMDtmfMap",

            "msExchTextMessagingState"
        };


        #region All properties

        /// <summary>
        /// Private lock object used only by the AllProperties getter, so no code outside this class
        /// can take the same lock and hold up the first build.
        /// </summary>
        private static readonly object allPropertiesSyncRoot = new object();
        /// <summary>
        /// Null until the first successful build, then written once under the lock and only read
        /// afterwards. It cannot be readonly because the getter assigns it.
        /// </summary>
        private static Dictionary<string, Guid> allProperties;

        /// <summary>
        /// Returns the union of every group map plus the extra names from BuildAllProperties. Every
        /// caller after the first build receives the same dictionary instance, not a copy, so a
        /// change made through it is seen by all later callers and by AllPropertiesGuids.
        /// </summary>
        public static Dictionary<string, Guid> AllProperties
        {
            get
            {
                // Fast path: once the field is set, reads return without taking the lock.
                if (allProperties == null)
                {
                    // Serializes the first build; threads arriving during it wait here until the
                    // field is set.
                    lock (allPropertiesSyncRoot)
                    {
                        // Checked again under the lock because another thread may have finished
                        // the build while this one waited. Without this check, two threads
                        // entering together would each build, and the second would replace the
                        // first one's instance.
                        if (allProperties == null)
                        {
                            // Filled into a local first so the field never refers to a partly
                            // filled dictionary. If BuildAllProperties throws, for instance
                            // because an Add meets an existing key, the exception leaves the
                            // getter, the lock is released and the field stays null. The next
                            // access then tries the build again and fails the same way.
                            var local = BuildAllProperties();
                            // Full fence between filling the dictionary and publishing its
                            // reference. A thread that sees the non-null field on the lock-free
                            // fast path therefore cannot observe the reference ahead of the
                            // entries written into it.
                            Thread.MemoryBarrier();
                            allProperties = local;
                        }
                    }
                }

                // Reached by both paths; on the slow path it returns the value that this thread or
                // a racing thread has just stored.
                return allProperties;
            }
        }

        /// <summary>
        /// Copies the cached map's values into a fresh array on every read, so its length equals
        /// AllProperties.Count and writing to the array never touches the map. Each read pays for
        /// the copy.
        /// </summary>
        public static Guid[] AllPropertiesGuids => AllProperties.Values.ToArray();

        /// <summary>
        /// Uses the same copy-per-read pattern as every property below. The general map has 24
        /// entries, so each read returns a new 24-element array.
        /// </summary>
        public static Guid[] GeneralPropertiesGuids => generalProperties.Values.ToArray();

        public static Guid[] EmailAddressesPropertiesGuids => emailAddressesProperties.Values.ToArray();

        public static Guid[] SendAsPropertiesGuids => sendAsProperties.Values.ToArray();

        public static Guid[] SendOnBehalfPropertiesGuids => sendOnBehalfProperties.Values.ToArray();

        public static Guid[] MailboxRightsPropertiesGuids => mailboxRightsProperties.Values.ToArray();

        public static Guid[] MailTipPropertiesGuids => mailTipProperties.Values.ToArray();

        public static Guid[] DeliveryOptionsPropertiesGuids => deliveryOptionsProperties.Values.ToArray();

        public static Guid[] MessageDeliveryRestrictionsPropertiesGuids => messageDeliveryRestrictionsProperties.Values.ToArray();

        public static Guid[] MessageModerationPropertiesGuids => messageModerationProperties.Values.ToArray();

        public static Guid[] MessageSizeRestrictionsPropertiesGuids => messageSizeRestrictionsProperties.Values.ToArray();

        public static Guid[] MailboxQuotasPropertiesGuids => mailboxQuotasProperties.Values.ToArray();

        public static Guid[] MailboxPoliciesPropertiesGuids => mailboxPoliciesProperties.Values.ToArray();

        public static Guid[] UMFeaturePropertiesGuids => umFeatureProperties.Values.ToArray();

        public static Guid[] ActiveSyncFeaturePropertiesGuids => activeSyncFeatureProperties.Values.ToArray();

        /// <summary>
        /// Returns the three Guids of the Outlook app group. Two of them come from the same
        /// AttributeGuids members as in ActiveSyncFeaturePropertiesGuids, so a caller that joins
        /// both arrays gets those two values twice.
        /// </summary>
        public static Guid[] OutlookAppFeatureProperties => outlookAppFeatureProperties.Values.ToArray();

        public static Guid[] ArchiveFeaturePropertiesGuids => archiveFeatureProperties.Values.ToArray();

        public static Guid[] MapiFeaturePropertiesGuids => mapiFeatureProperties.Values.ToArray();

        public static Guid[] OwaFeaturePropertiesGuids => owaFeatureProperties.Values.ToArray();

        public static Guid[] RetentionHoldFeaturePropertiesGuids => retentionHoldFeatureProperties.Values.ToArray();

        public static Guid[] LitigationHoldFeaturePropertiesGuids => litigationHoldFeatureProperties.Values.ToArray();

        public static Guid[] Pop3FeaturePropertiesGuids => pop3FeatureProperties.Values.ToArray();

        public static Guid[] ImapFeaturePropertiesGuids => imapFeatureProperties.Values.ToArray();

        public static Guid[] AutoReplyConfigurationPropertiesGuids => autoReplyConfigurationProperties.Values.ToArray();

        public static Guid[] CalendarSettingsPropertiesGuids => calendarSettingsProperties.Values.ToArray();

        public static Guid[] CalendarPermissionsPropertiesGuids => calendarPermissionsProperties.Values.ToArray();

        public static Guid[] ResourceBookingDelegatesPropertiesGuids => resourceBookingDelegatesProperties.Values.ToArray();

        public static Guid[] ResourceBookingPoliciesPropertiesGuids => resourceBookingPoliciesProperties.Values.ToArray();

        public static Guid[] ResourceCalendarSettingsPropertiesGuids => resourceCalendarSettingsProperties.Values.ToArray();


        /// <summary>
        /// Merges all 28 group maps in a fixed order, then adds names that belong to no group.
        /// Overlap between groups is tolerated because AddDictionary keeps the first value for a
        /// key. The direct Add calls, however, throw ArgumentException if the key already exists,
        /// so a name moved into a group map must be taken out of the direct list.
        /// </summary>
        private static Dictionary<string, Guid> BuildAllProperties()
        {
            // Uses the same case-insensitive comparer as the group maps, so the overlap checks in
            // AddDictionary and Add treat "Mail" and "mail" as one key.
            var allPropertiesDictionary = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
            // Call order decides which value wins when groups share a key: only the first group to
            // contribute a name supplies its Guid.
            AddDictionary(allPropertiesDictionary, generalProperties);
            AddDictionary(allPropertiesDictionary, emailAddressesProperties);
            AddDictionary(allPropertiesDictionary, sendAsProperties);
            AddDictionary(allPropertiesDictionary, sendOnBehalfProperties);
            AddDictionary(allPropertiesDictionary, mailboxRightsProperties);
            AddDictionary(allPropertiesDictionary, mailTipProperties);
            AddDictionary(allPropertiesDictionary, deliveryOptionsProperties);
            AddDictionary(allPropertiesDictionary, messageDeliveryRestrictionsProperties);
            AddDictionary(allPropertiesDictionary, messageModerationProperties);
            AddDictionary(allPropertiesDictionary, messageSizeRestrictionsProperties);
            AddDictionary(allPropertiesDictionary, mailboxQuotasProperties);
            AddDictionary(allPropertiesDictionary, mailboxPoliciesProperties);
            AddDictionary(allPropertiesDictionary, umFeatureProperties);
            // Worked case: this call adds adm-MsExchActiveSyncEnabled,
            // msExchMobileMailboxPolicyLink and adm-MsExchMobileDevices. The next call then adds
            // only adm-MsExchOutlookAppEnabled from the Outlook app group and skips the other two
            // keys.
            AddDictionary(allPropertiesDictionary, activeSyncFeatureProperties);
            AddDictionary(allPropertiesDictionary, outlookAppFeatureProperties);
            AddDictionary(allPropertiesDictionary, archiveFeatureProperties);
            AddDictionary(allPropertiesDictionary, mapiFeatureProperties);
            AddDictionary(allPropertiesDictionary, owaFeatureProperties);
            AddDictionary(allPropertiesDictionary, retentionHoldFeatureProperties);
            AddDictionary(allPropertiesDictionary, litigationHoldFeatureProperties);
            AddDictionary(allPropertiesDictionary, pop3FeatureProperties);
            AddDictionary(allPropertiesDictionary, imapFeatureProperties);
            AddDictionary(allPropertiesDictionary, autoReplyConfigurationProperties);
            AddDictionary(allPropertiesDictionary, calendarSettingsProperties);
            AddDictionary(allPropertiesDictionary, calendarPermissionsProperties);
            AddDictionary(allPropertiesDictionary, resourceBookingDelegatesProperties);
            AddDictionary(allPropertiesDictionary, resourceBookingPoliciesProperties);
            AddDictionary(allPropertiesDictionary, resourceCalendarSettingsProperties);

            // From here on each name is added once with Add. Checked against the groups above,
            // none of these names is already present. Together with the merged groups they cover
            // every name in the remove-Exchange-properties list, so each name in that list has an
            // entry in AllProperties.
            allPropertiesDictionary.Add("adminDisplayName", AttributeGuids.AdminDisplayName);
            allPropertiesDictionary.Add("autoReplyMessage", AttributeGuids.AutoReplyMessage);
            allPropertiesDictionary.Add("dLMemDefault", AttributeGuids.DLMemDefault);
            allPropertiesDictionary.Add("dLMemRejectPerms", AttributeGuids.DLMemRejectPerms);
            allPropertiesDictionary.Add("dLMemSubmitPerms", AttributeGuids.DLMemSubmitPerms);
            allPropertiesDictionary.Add("folderPathname", AttributeGuids.FolderPathname);
            allPropertiesDictionary.Add("homeMDB", AttributeGuids.HomeMDB);
            allPropertiesDictionary.Add("homeMTA", AttributeGuids.HomeMTA);
            allPropertiesDictionary.Add("internetEncoding", AttributeGuids.InternetEncoding);
            allPropertiesDictionary.Add("legacyExchangeDN", AttributeGuids.LegacyExchangeDN);
            allPropertiesDictionary.Add("mail", AttributeGuids.Mail);
            allPropertiesDictionary.Add("msExchADCGlobalNames", AttributeGuids.MsExchADCGlobalNames);
            allPropertiesDictionary.Add("msExchALObjectVersion", AttributeGuids.MsExchALObjectVersion);
            allPropertiesDictionary.Add("msExchArchiveGUID", AttributeGuids.MsExchArchiveGUID);
            allPropertiesDictionary.Add("msExchBlockedSendersHash", AttributeGuids.MsExchBlockedSendersHash);
            allPropertiesDictionary.Add("msExchControllingZone", AttributeGuids.MsExchControllingZone);
            allPropertiesDictionary.Add("msExchDumpsterQuota", AttributeGuids.MsExchDumpsterQuota);
            allPropertiesDictionary.Add("msExchDumpsterWarningQuota", AttributeGuids.MsExchDumpsterWarningQuota);
            allPropertiesDictionary.Add("msExchELCMailboxFlags", AttributeGuids.MsExchELCMailboxFlags);
            allPropertiesDictionary.Add("msExchExternalOOFOptions", AttributeGuids.MsExchExternalOOFOptions);
            allPropertiesDictionary.Add("msExchFBURL", AttributeGuids.MsExchFBURL);
            allPropertiesDictionary.Add("msExchHomeServerName", AttributeGuids.MsExchHomeServerName);
            allPropertiesDictionary.Add("msExchIntendedMailboxPlanLink", AttributeGuids.MsExchIntendedMailboxPlanLink);
            allPropertiesDictionary.Add("msExchMailboxGuid", AttributeGuids.MsExchMailboxGuid);
            allPropertiesDictionary.Add("msExchMailboxMoveBatchName", AttributeGuids.MsExchMailboxMoveBatchName);
            allPropertiesDictionary.Add("msExchMailboxMoveFlags", AttributeGuids.MsExchMailboxMoveFlags);
            allPropertiesDictionary.Add("msExchMailboxMoveRemoteHostName", AttributeGuids.MsExchMailboxMoveRemoteHostName);
            allPropertiesDictionary.Add("msExchMailboxMoveSourceMDBLink", AttributeGuids.MsExchMailboxMoveSourceMDBLink);
            allPropertiesDictionary.Add("msExchMailboxMoveStatus", AttributeGuids.MsExchMailboxMoveStatus);
            allPropertiesDictionary.Add("msExchMailboxMoveTargetMDBLink", AttributeGuids.MsExchMailboxMoveTargetMDBLink);
            allPropertiesDictionary.Add("msExchMasterAccountSid", AttributeGuids.MsExchMasterAccountSid);
            allPropertiesDictionary.Add("msExchMDBRulesQuota", AttributeGuids.MsExchMDBRulesQuota);
            allPropertiesDictionary.Add("msExchPoliciesExcluded", AttributeGuids.MsExchPoliciesExcluded);
            allPropertiesDictionary.Add("msExchPoliciesIncluded", AttributeGuids.MsExchPoliciesIncluded);
            allPropertiesDictionary.Add("msExchRecipientDisplayType", AttributeGuids.MsExchRecipientDisplayType);
            allPropertiesDictionary.Add("msExchRecipientTypeDetails", AttributeGuids.MsExchRecipientTypeDetails);
            allPropertiesDictionary.Add("msExchResourceDisplay", AttributeGuids.MsExchResourceDisplay);
            allPropertiesDictionary.Add("msExchResourceGUID", AttributeGuids.MsExchResourceGUID);
     	    allPropertiesDictionary.Add("msExchResourceMetaData", AttributeGuids.MsExchResourceMetaData);
     	    allPropertiesDictionary.Add("msExchResourceSearchProperties", AttributeGuids.MsExchResourceSearchProperties);	   
            allPropertiesDictionary.Add("msExchSafeRecipientsHash", AttributeGuids.MsExchSafeRecipientsHash);
            allPropertiesDictionary.Add("msExchSafeSendersHash", AttributeGuids.MsExchSafeSendersHash);
            // Both UM codec attributes are mapped here. Only the mail-disable list names
            // msExchUMAudioCodec2, while all three reset lists name msExchUMAudioCodec.
            allPropertiesDictionary.Add("msExchUMAudioCodec", AttributeGuids.MsExchUMAudioCodec);
            allPropertiesDictionary.Add("msExchUMAudioCodec2", AttributeGuids.MsExchUMAudioCodec2);
            allPropertiesDictionary.Add("msExchUMDtmfMap", AttributeGuids.MsExchUMDtmfMap);            
            allPropertiesDictionary.Add("msExchUMEnabledFlags", AttributeGuids.MsExchUMEnabledFlags);
            allPropertiesDictionary.Add("msExchUMPinChecksum", AttributeGuids.MsExchUMPinChecksum);
            allPropertiesDictionary.Add("msExchUMRecipientDialPlanLink", AttributeGuids.MsExchUMRecipientDialPlanLink);
            allPropertiesDictionary.Add("msExchUMSpokenName", AttributeGuids.MsExchUMSpokenName);
            allPropertiesDictionary.Add("msExchUseOAB", AttributeGuids.MsExchUseOAB);
            allPropertiesDictionary.Add("msExchUserAccountControl", AttributeGuids.MsExchUserAccountControl);
            allPropertiesDictionary.Add("msExchUserCulture", AttributeGuids.MsExchUserCulture);
            allPropertiesDictionary.Add("msExchVersion", AttributeGuids.MsExchVersion);
            allPropertiesDictionary.Add("msExchWindowsLiveID", AttributeGuids.MsExchWindowsLiveID);
            allPropertiesDictionary.Add("protocolSettings", AttributeGuids.ProtocolSettings);
            allPropertiesDictionary.Add("securityProtocol", AttributeGuids.SecurityProtocol);
            allPropertiesDictionary.Add("showInAddressBook", AttributeGuids.ShowInAddressBook);
            allPropertiesDictionary.Add("textEncodedORAddress", AttributeGuids.TextEncodedORAddress);
            allPropertiesDictionary.Add("msExchTextMessagingState", AttributeGuids.MsExchTextMessagingState);

            // These three "adm-" names belong to no group map and no reset list, so AllProperties
            // and AllPropertiesGuids are the only way to reach their Guids.
            allPropertiesDictionary.Add("adm-MsExchOmaEnabled", AttributeGuids.AdmMsExchOmaEnabled);
            allPropertiesDictionary.Add("adm-MsExchUisEnabled", AttributeGuids.AdmMsExchUisEnabled);
            allPropertiesDictionary.Add("adm-MsExchUdnEnabled", AttributeGuids.AdmMsExchUdnEnabled);

            // Likewise, these two group restriction attributes sit only in the union and appear in
            // no group map and no reset list.
            allPropertiesDictionary.Add("msExchGroupDepartRestriction", AttributeGuids.MsExchGroupDepartRestriction);
            allPropertiesDictionary.Add("msExchGroupJoinRestriction", AttributeGuids.MsExchGroupJoinRestriction);

            // The caller publishes this dictionary only after the memory barrier, and until then
            // it is held in a local, so no other code reads it while it is being filled.
            return allPropertiesDictionary;
        }

        /// <summary>
        /// Copies each pair from the source into the target unless the target already has that key.
        /// The existing value is kept even when the incoming Guid differs, so a conflict between
        /// groups is resolved in favor of the earlier group without any error.
        /// </summary>
        private static void AddDictionary(Dictionary<string, Guid> target, Dictionary<string, Guid> dictionaryToBeAdded)
        {
            foreach (var item in dictionaryToBeAdded)
            {
                // ContainsKey uses the target's comparer, here OrdinalIgnoreCase, so a source key
                // that differs from a target key only in case is skipped rather than added.
                if (!target.ContainsKey(item.Key))
                {
                    // Add cannot throw here because of the check just above. The target is local
                    // to BuildAllProperties, so no other thread changes it between the check and
                    // the add.
                    target.Add(item.Key, item.Value);
                }
            }
        }

        #endregion
    }
}
