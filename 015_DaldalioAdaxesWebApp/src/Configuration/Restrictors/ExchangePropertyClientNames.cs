/*
 * Holds string names for Exchange properties and mailbox features as public constants. Because
 * they are const, their values are compiled into every caller, so changing a value means
 * recompiling each assembly that uses it. Most values are the member name with its first letter
 * lowered. Values from OutlookWebApp onward are spaced or upper-case labels instead.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors
{
	/// <summary>
	/// A static class, so it holds only these constants and cannot be instantiated.
	/// </summary>
	public static class ExchangePropertyClientNames
	{
		/// <summary>
		/// Follows the usual pattern: the member Alias maps to the value alias.
		/// </summary>
		public const string Alias = "alias";

		public const string EmailAddressPolicyEnabled = "emailAddressPolicyEnabled";

		public const string HiddenFromExchangeAddressList = "hiddenFromExchangeAddressList";

		public const string SimpleDisplayName = "simpleDisplayName";

		public const string MailTip = "mailTip";

		public const string SendAs = "sendAs";

		public const string GrantSendOnBehalfTo = "grantSendOnBehalfTo";

		public const string EmailAddresses = "emailAddresses";

		public const string DeliverToMailboxAndForward = "deliverToMailboxAndForward";

		public const string ForwardingAddress = "forwardingAddress";

		public const string RecipientLimits = "recipientLimits";

		public const string AcceptMessagesOnlyFrom = "acceptMessagesOnlyFrom";

		public const string RejectMessagesFrom = "rejectMessagesFrom";

		public const string RequireSenderAuthentication = "requireSenderAuthentication";

		public const string ModerationEnabled = "moderationEnabled";

		public const string BypassModerationFrom = "bypassModerationFrom";

		public const string ModeratedBy = "moderatedBy";

		public const string SendModerationNotificationType = "sendModerationNotificationType";

		public const string MaxReceiveSize = "maxReceiveSize";

		public const string MaxSendSize = "maxSendSize";

		public const string ExternalEmailAddress = "externalEmailAddress";

		public const string UseMapiRichTextFormat = "useMapiRichTextFormat";

		public const string ExpansionServer = "expansionServer";

		public const string ReportToManager = "reportToManager";

		public const string ReportToOriginator = "reportToOriginator";

		public const string SendOofMessageToOriginator = "sendOofMessageToOriginator";

		/// <summary>
		/// All six auto-reply names share the autoReply prefix, so a prefix match on it selects
		/// exactly this group.
		/// </summary>
		public const string AutoReplyState = "autoReplyState";

		public const string AutoReplyStartTime = "autoReplyStartTime";

		public const string AutoReplyEndTime = "autoReplyEndTime";

		public const string AutoReplyInternalMessage = "autoReplyInternalMessage";

		public const string AutoReplyExternalAudience = "autoReplyExternalAudience";

		public const string AutoReplyExternalMessage = "autoReplyExternalMessage";

		public const string CalendarSettings = "calendarSettings";

		public const string FullAccessTrustees = "fullAccessTrustees";

		public const string MailboxMembers = "mailboxMembers";

		public const string ManagedFolderMailboxPolicy = "managedFolderMailboxPolicy";

		public const string SharingPolicy = "sharingPolicy";

		public const string RoleAssignmentPolicy = "roleAssignmentPolicy";

		public const string RetentionPolicy = "retentionPolicy";

		public const string AddressBookPolicy = "addressBookPolicy";

		public const string ResourceCapacity = "resourceCapacity";

		public const string ResourceDelegates = "resourceDelegates";

		public const string ForwardRequestsToDelegates = "forwardRequestsToDelegates";

		public const string InPolicyRequestsProcessing = "inPolicyRequestsProcessing";

		/// <summary>
		/// These names come in pairs, a Mode entry and its list entry: inPolicyBookFromMode with
		/// inPolicyBookFrom, and likewise for inPolicyRequestFrom and outPolicyRequestFrom.
		/// InPolicyRequestsProcessing above has no partner.
		/// </summary>
		public const string InPolicyBookFromMode = "inPolicyBookFromMode";

		public const string InPolicyBookFrom = "inPolicyBookFrom";

		public const string InPolicyRequestFromMode = "inPolicyRequestFromMode";

		public const string InPolicyRequestFrom = "inPolicyRequestFrom";

		public const string OutPolicyRequestFromMode = "outPolicyRequestFromMode";

		public const string OutPolicyRequestFrom = "outPolicyRequestFrom";

		public const string AllowRecurringMeetings = "allowRecurringMeetings";

		public const string ScheduleOnlyDuringWorkHours = "scheduleOnlyDuringWorkHours";

		public const string EnforceSchedulingHorizon = "enforceSchedulingHorizon";

		public const string BookingWindowInDays = "bookingWindowInDays";

		public const string MaximumDurationInMinutes = "maximumDurationInMinutes";

		public const string MeetingOrganizerReply = "meetingOrganizerReply";

		public const string SendOrganizerInfoOnRequestDeclined = "sendOrganizerInfoOnRequestDeclined";

		/// <summary>
		/// The four delete names share the delete prefix and sit next to each other.
		/// </summary>
		public const string DeleteAttachments = "deleteAttachments";

		public const string DeleteComments = "deleteComments";

		public const string DeleteSubject = "deleteSubject";

		public const string DeleteNonCalendarItems = "deleteNonCalendarItems";

		public const string AddOrganizerToSubject = "addOrganizerToSubject";

		public const string RemovePrivateProperty = "removePrivateProperty";

		/// <summary>
		/// Unlike its neighbours, this value keeps its upper-case first letter, so any
		/// case-sensitive match must use TentativePendingApproval exactly.
		/// </summary>
		public const string TentativePendingApproval = "TentativePendingApproval";
		
		/// <summary>
		/// The switch to use database defaults comes first, followed by the three quota values it
		/// relates to by name.
		/// </summary>
		public const string UseDatabaseQuotaDefaults = "useDatabaseQuotaDefaults";

		public const string IssueWarningQuota = "issueWarningQuota";

		public const string ProhibitSendQuota = "prohibitSendQuota";

		public const string ProhibitSendReceiveQuota = "prohibitSendReceiveQuota";

		/// <summary>
		/// Same layout as the quota block: a database-defaults switch followed by the retention
		/// values.
		/// </summary>
		public const string UseDatabaseRetentionDefaults = "useDatabaseRetentionDefaults";

		public const string RetainDeletedItemsFor = "retainDeletedItemsFor";

		public const string RetainDeletedItemsUntilBackup = "retainDeletedItemsUntilBackup";

		/// <summary>
		/// From here on, the values are spaced title-case or upper-case labels that cannot be
		/// derived from the member names. For example, OwaForDevices maps to Owa for devices.
		/// </summary>
		public const string OutlookWebApp = "Outlook Web App";

		public const string ExchangeActiveSync = "Exchange ActiveSync";

		public const string OwaForDevices = "Owa for devices";

		public const string UnifiedMessaging = "Unified Messaging";

		public const string MAPI = "MAPI";

		public const string POP3 = "POP3";

		public const string IMAP = "IMAP";

		public const string Archiving = "Archiving";

		public const string OutlookMobileAccess = "Outlook Mobile Access";

		public const string UserInitiatedSynchronization = "User Initiated Synchronization";
		
		/// <summary>
		/// This value contains hyphens as well as spaces, so it differs more from its member name
		/// than the others do.
		/// </summary>
		public const string UpToDateNotifications = "Up-to-date Notifications";

		/// <summary>
		/// The two hold names differ only in their first word.
		/// </summary>
		public const string RetentionHold = "Retention Hold";

		public const string LitigationHold = "Litigation Hold";
	}
}
