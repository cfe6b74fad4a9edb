/*
 * Holds string keys for Exchange recipient properties and mailbox features, grouped into regions.
 * The values are compile-time constants, so C# copies them into every assembly that uses them, and
 * a changed value only reaches those assemblies once they are rebuilt. Most keys are camelCase
 * forms of their constant names. The mailbox feature, ActiveSync and archiving groups near the end
 * instead use spaced, capitalised display-style strings, so the two styles are not
 * interchangeable.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// A static class, so it cannot be instantiated and only serves to group the constants.
    /// </summary>
    public static class ExchangePropertyClientNames
    {
        #region Alias
        public const string Alias = "alias";
        #endregion

        #region E-mail addresses
        /// <summary>
        /// This is the policy flag only. The address list itself uses the separate EmailAddresses
        /// key further down.
        /// </summary>
        public const string EmailAddressPolicyEnabled = "emailAddressPolicyEnabled";
        #endregion

        #region Hidden from address lists
        public const string HiddenFromExchangeAddressList = "hiddenFromExchangeAddressList";
        #endregion
        
        #region Display name
        public const string SimpleDisplayName = "simpleDisplayName";
        #endregion

        #region MailTip
        public const string MailTip = "mailTip";
        #endregion
        
        #region Delivery restrictions
        public const string SendAs = "sendAs";
        public const string GrantSendOnBehalfTo = "grantSendOnBehalfTo";
        #endregion

        #region E-mail addresses
        /// <summary>
        /// This region reuses the earlier "E-mail addresses" title. Regions only affect editor
        /// folding and make no difference to the compiled constants.
        /// </summary>
        public const string EmailAddresses = "emailAddresses";
        #endregion

        #region Delivery Options
        /// <summary>
        /// Three keys for delivery options: keeping mail while forwarding, the forwarding target,
        /// and the recipient limit.
        /// </summary>
        public const string DeliverToMailboxAndForward = "deliverToMailboxAndForward";
        public const string ForwardingAddress = "forwardingAddress";
        public const string RecipientLimits = "recipientLimits";
        #endregion

        #region Message Delivery restrictions
        /// <summary>
        /// Accept and reject lists sit beside the sender authentication flag; each key is a
        /// distinct string.
        /// </summary>
        public const string AcceptMessagesOnlyFrom = "acceptMessagesOnlyFrom";
        public const string RejectMessagesFrom = "rejectMessagesFrom";
        public const string RequireSenderAuthentication = "requireSenderAuthentication";
        #endregion

        #region Moderated by
        /// <summary>
        /// Four keys for moderation: the on/off flag, senders that bypass it, the moderators, and
        /// the notification type.
        /// </summary>
        public const string ModerationEnabled = "moderationEnabled";
        public const string BypassModerationFrom = "bypassModerationFrom";
        public const string ModeratedBy = "moderatedBy";
        public const string SendModerationNotificationType = "sendModerationNotificationType";
        #endregion
        
        #region Mailbox size limits
        /// <summary>
        /// Separate receive and send size keys, so each limit is carried independently.
        /// </summary>
        public const string MaxReceiveSize = "maxReceiveSize";
        public const string MaxSendSize = "maxSendSize";
        #endregion

        #region Contact information.
        public const string ExternalEmailAddress = "externalEmailAddress";
        public const string UseMapiRichTextFormat = "useMapiRichTextFormat";
        #endregion

        #region Subscriber Access
        /// <summary>
        /// Its value is the camelCase form of the ExchangeConfigurationObjectType member of the
        /// same name.
        /// </summary>
        public const string ExpansionServer = "expansionServer";
        public const string ReportToManager = "reportToManager";
        public const string ReportToOriginator = "reportToOriginator";
        public const string SendOofMessageToOriginator = "sendOofMessageToOriginator";
        #endregion

        #region Out of Office Messages
        /// <summary>
        /// Six keys for automatic replies. The start and end times are separate keys, as are the
        /// internal and external messages.
        /// </summary>
        public const string AutoReplyState = "autoReplyState";
        public const string AutoReplyStartTime = "autoReplyStartTime";
        public const string AutoReplyEndTime = "autoReplyEndTime";
        public const string AutoReplyInternalMessage = "autoReplyInternalMessage";
        public const string AutoReplyExternalAudience = "autoReplyExternalAudience";
        public const string AutoReplyExternalMessage = "autoReplyExternalMessage";
        #endregion

        #region Calendar Settings
        public const string CalendarSettings = "calendarSettings";
        #endregion

        #region Full Access
        /// <summary>
        /// A single key covers full access trustees. Calendar settings and mailbox members each
        /// also have just one key in the neighbouring regions.
        /// </summary>
        public const string FullAccessTrustees = "fullAccessTrustees";
        #endregion

        #region Mailbox Members
        public const string MailboxMembers = "mailboxMembers";
        #endregion

        #region Mailbox Features
        /// <summary>
        /// These five values are camelCase forms of matching ExchangeConfigurationObjectType member
        /// names, such as SharingPolicy and RetentionPolicy.
        /// </summary>
        public const string ManagedFolderMailboxPolicy = "managedFolderMailboxPolicy";
        public const string SharingPolicy = "sharingPolicy";
        public const string RoleAssignmentPolicy = "roleAssignmentPolicy";
        public const string RetentionPolicy = "retentionPolicy";
        public const string AddressBookPolicy = "addressBookPolicy";
        #endregion

        #region Resource Capacity
        public const string ResourceCapacity = "resourceCapacity";
        #endregion

        #region Resource Delegates
        /// <summary>
        /// The delegate list and the forward-to-delegates flag are separate keys.
        /// </summary>
        public const string ResourceDelegates = "resourceDelegates";
        public const string ForwardRequestsToDelegates = "forwardRequestsToDelegates";
        #endregion

        #region Resource Policy
        /// <summary>
        /// Resource booking keys. The in-policy and out-of-policy groups each pair a mode key with
        /// a list key, for example InPolicyBookFromMode with InPolicyBookFrom.
        /// </summary>
        public const string InPolicyRequestsProcessing = "inPolicyRequestsProcessing";
        public const string InPolicyBookFromMode = "inPolicyBookFromMode";
        public const string InPolicyBookFrom = "inPolicyBookFrom";

        public const string InPolicyRequestFromMode = "inPolicyRequestFromMode";
        public const string InPolicyRequestFrom = "inPolicyRequestFrom";

        public const string OutPolicyRequestFromMode = "outPolicyRequestFromMode";
        public const string OutPolicyRequestFrom = "outPolicyRequestFrom";
                
        /// <summary>
        /// Scheduling and message-handling switches for resources, with one key per setting.
        /// </summary>
        public const string AllowRecurringMeetings = "allowRecurringMeetings";
        public const string ScheduleOnlyDuringWorkHours = "scheduleOnlyDuringWorkHours";
        public const string EnforceSchedulingHorizon = "enforceSchedulingHorizon";
        public const string BookingWindowInDays = "bookingWindowInDays";
        public const string MaximumDurationInMinutes = "maximumDurationInMinutes";
        public const string MeetingOrganizerReply = "meetingOrganizerReply";
        public const string SendOrganizerInfoOnRequestDeclined = "sendOrganizerInfoOnRequestDeclined";
        public const string DeleteAttachments = "deleteAttachments";
        public const string DeleteComments = "deleteComments";
        public const string DeleteSubject = "deleteSubject";
        public const string DeleteNonCalendarItems = "deleteNonCalendarItems";
        public const string AddOrganizerToSubject = "addOrganizerToSubject";
        public const string RemovePrivateProperty = "removePrivateProperty";
        
        /// <summary>
        /// Unlike its neighbours, this value starts with a capital letter. Its exact casing is part
        /// of the key.
        /// </summary>
        public const string TentativePendingApproval = "TentativePendingApproval";
        #endregion

        #region Database Storage Quotas.
        /// <summary>
        /// The defaults flag sits next to the three quota levels it groups with: warning, prohibit
        /// send, and prohibit send and receive.
        /// </summary>
        public const string UseDatabaseQuotaDefaults = "useDatabaseQuotaDefaults";
        public const string IssueWarningQuota = "issueWarningQuota";
        public const string ProhibitSendQuota = "prohibitSendQuota";
        public const string ProhibitSendReceiveQuota = "prohibitSendReceiveQuota";
        #endregion

        #region Keep Deleted Items
        /// <summary>
        /// Same pattern as the quotas: a defaults flag followed by the two retention settings.
        /// </summary>
        public const string UseDatabaseRetentionDefaults = "useDatabaseRetentionDefaults";
        public const string RetainDeletedItemsFor = "retainDeletedItemsFor";
        public const string RetainDeletedItemsUntilBackup = "retainDeletedItemsUntilBackup";
        #endregion
        
        #region Mailbox Features
        /// <summary>
        /// This second region uses the same "Mailbox Features" title as the policy keys but holds
        /// display-style values with spaces and capitals.
        /// </summary>
        public const string OutlookWebApp = "Outlook Web App";
        public const string ExchangeActiveSync = "Exchange ActiveSync";
        public const string OwaForDevices = "Owa for devices";
        public const string UnifiedMessaging = "Unified Messaging";
        /// <summary>
        /// For MAPI, POP3 and IMAP, the value is identical to the constant name.
        /// </summary>
        public const string MAPI = "MAPI";
        public const string POP3 = "POP3";
        public const string IMAP = "IMAP";
        public const string Archiving = "Archiving";
        public const string OutlookMobileAccess = "Outlook Mobile Access";
        #endregion
        #region Exchange ActiveSync
        public const string UserInitiatedSynchronization = "User Initiated Synchronization";
        /// <summary>
        /// This value contains hyphens as well as spaces, so it must be matched exactly.
        /// </summary>
        public const string UpToDateNotifications = "Up-to-date Notifications";
        #endregion
        #region Archiving
        /// <summary>
        /// Two hold keys, with spaced values like the other feature keys.
        /// </summary>
        public const string RetentionHold = "Retention Hold";
        public const string LitigationHold = "Litigation Hold";
        #endregion
    }
}
