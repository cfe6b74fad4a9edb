#pragma warning disable 1591

namespace Daldalio.Adaxes.Web.Migration.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class OldConfigurationStrings {
        
        /// <summary>
        ///   Looks up a localized string similar to Protocol Features.
        /// </summary>
        internal static string ManageDirectoryStrings_MailboxProtocolFeatureDialogCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxProtocolFeatureDialogCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mailbox database security settings for the Microsoft Exchange &lt;ExchangeName&gt; member &lt;Server&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_MailboxSecurity {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxSecurity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mailbox database settings for the Microsoft Exchange &lt;ExchangeName&gt; member &lt;Server&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_MailboxSettings {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The mailbox size exceeds &lt;Amount&gt;. This may cause problems with the delivery of the following message to the Exchange &lt;ExchangeName&gt; mailbox &lt;RecipientMailAddress&gt;.
        ///
        ///Subject: &lt;Message.Subject&gt;
        ///Recieved: &lt;Message.Time&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_MailboxSizeExceedsAmount {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxSizeExceedsAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mailbox database.
        /// </summary>
        internal static string ManageDirectoryStrings_MailboxStore {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxStore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mailbox database template.
        /// </summary>
        internal static string ManageDirectoryStrings_MailboxStoreTemplate {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxStoreTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Usage settings for the Microsoft Exchange &lt;ExchangeName&gt; member &lt;Server&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_MailboxUsage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailboxUsage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mail Flow.
        /// </summary>
        internal static string ManageDirectoryStrings_MailFlow {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailFlow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mail Flow Settings.
        /// </summary>
        internal static string ManageDirectoryStrings_MailFlowSettings {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailFlowSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mail Tip.
        /// </summary>
        internal static string ManageDirectoryStrings_MailTip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;div&gt;:&lt;/div&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_MailTipDescriptionLabel {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailTipDescriptionLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disabled.
        /// </summary>
        internal static string ManageDirectoryStrings_MailTipDisabled {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailTipDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;MailTipDescription:.
        /// </summary>
        internal static string ManageDirectoryStrings_MailTipExample {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailTipExample", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enter descriptive text that will appear to users when they address a message to this recipient.
        /// </summary>
        internal static string ManageDirectoryStrings_MailTipHelp {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MailTipHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Object is managed by.
        /// </summary>
        internal static string ManageDirectoryStrings_ManagedBy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ManagedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Managed Folder Assistant policy.
        /// </summary>
        internal static string ManageDirectoryStrings_ManagedFolderMailboxPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ManagedFolderMailboxPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Managed Folder Assistant Policy.
        /// </summary>
        internal static string ManageDirectoryStrings_ManagedFolderMailboxPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ManagedFolderMailboxPolicyCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Managed folder policy.
        /// </summary>
        internal static string ManageDirectoryStrings_ManagedFolderPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ManagedFolderPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MAPI.
        /// </summary>
        internal static string ManageDirectoryStrings_MAPI {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MAPI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify whether users with this mailbox can access it using MAPI.
        /// </summary>
        internal static string ManageDirectoryStrings_MapiTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MapiTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark new meeting requests as tentative.
        /// </summary>
        internal static string ManageDirectoryStrings_MarkNewMeetingRequestsAsTentative {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MarkNewMeetingRequestsAsTentative", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;strong&gt;Max:&lt;/strong&gt; &lt;strong &lt;Control&gt;&gt;&lt;Value&gt; chars&lt;/strong&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_MaxChars {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MaxChars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum message size:.
        /// </summary>
        internal static string ManageDirectoryStrings_MaximumMessageSize {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MaximumMessageSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum Receiving Message Size.
        /// </summary>
        internal static string ManageDirectoryStrings_MaximumReceivingMessageSize {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MaximumReceivingMessageSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum recipients:.
        /// </summary>
        internal static string ManageDirectoryStrings_MaximumRecipients {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MaximumRecipients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum Sending Message Size.
        /// </summary>
        internal static string ManageDirectoryStrings_MaximumSendingMessageSize {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MaximumSendingMessageSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Least number of assigned mailboxes.
        /// </summary>
        internal static string ManageDirectoryStrings_MBoxSelectionLeastMailboxes {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MBoxSelectionLeastMailboxes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rotation order.
        /// </summary>
        internal static string ManageDirectoryStrings_MBoxSelectionRotationOrder {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MBoxSelectionRotationOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message approval.
        /// </summary>
        internal static string ManageDirectoryStrings_MessageApproval {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MessageApproval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Any message that is sent to the group is not approved by the moderators.
        /// </summary>
        internal static string ManageDirectoryStrings_MessageApprovalDisabled {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MessageApprovalDisabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message delivery restrictions.
        /// </summary>
        internal static string ManageDirectoryStrings_MessageDeliveryRestrictions {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MessageDeliveryRestrictions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The message is empty.
        /// </summary>
        internal static string ManageDirectoryStrings_MessageIsEmpty {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MessageIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message moderation.
        /// </summary>
        internal static string ManageDirectoryStrings_MessageModeration {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MessageModeration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message size restrictions.
        /// </summary>
        internal static string ManageDirectoryStrings_MessageSizeRestrictions {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MessageSizeRestrictions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messages to the group will be approved by moderators.
        /// </summary>
        internal static string ManageDirectoryStrings_MessagesToGroupApprovedByModerator {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MessagesToGroupApprovedByModerator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Messaging Records Management.
        /// </summary>
        internal static string ManageDirectoryStrings_MessagingRecordsManagement {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MessagingRecordsManagement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mobile device details.
        /// </summary>
        internal static string ManageDirectoryStrings_MobileDeviceDetails {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MobileDeviceDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mobile Device Details.
        /// </summary>
        internal static string ManageDirectoryStrings_MobileDeviceDetailsTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MobileDeviceDetailsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mobile Device Mailbox Policy.
        /// </summary>
        internal static string ManageDirectoryStrings_MobileDeviceMailboxPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MobileDeviceMailboxPolicyCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mobile device mailbox policy.
        /// </summary>
        internal static string ManageDirectoryStrings_MobileDeviceMailboxPolicyTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MobileDeviceMailboxPolicyTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderation.
        /// </summary>
        internal static string ManageDirectoryStrings_Moderation {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Moderation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderation Notification.
        /// </summary>
        internal static string ManageDirectoryStrings_ModerationNotification {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ModerationNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderator.
        /// </summary>
        internal static string ManageDirectoryStrings_Moderator {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Moderator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderator.
        /// </summary>
        internal static string ManageDirectoryStrings_Moderators {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Moderators", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to More Options.
        /// </summary>
        internal static string ManageDirectoryStrings_MoreOptions {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MoreOptions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move Exchange Mailbox.
        /// </summary>
        internal static string ManageDirectoryStrings_MoveExchangeMailbox {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MoveExchangeMailbox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move Mailbox Options.
        /// </summary>
        internal static string ManageDirectoryStrings_MoveMailboxOptionsTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MoveMailboxOptionsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Move Request submitted.
        /// </summary>
        internal static string ManageDirectoryStrings_MoveRequestSent {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_MoveRequestSent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string ManageDirectoryStrings_Name {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Never expires.
        /// </summary>
        internal static string ManageDirectoryStrings_NeverExpires {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NeverExpires", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New Password:.
        /// </summary>
        internal static string ManageDirectoryStrings_NewPasswordColon {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NewPasswordColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string ManageDirectoryStrings_No {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_No", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No database is selected.
        /// </summary>
        internal static string ManageDirectoryStrings_NoDatabaseSelected {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoDatabaseSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No database found in this Active Directory site.
        /// </summary>
        internal static string ManageDirectoryStrings_NoDatabaseSelectedDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoDatabaseSelectedDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No date limit.
        /// </summary>
        internal static string ManageDirectoryStrings_NoDateLimit {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoDateLimit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No UM dial plans to select.
        /// </summary>
        internal static string ManageDirectoryStrings_NoDialPlansToSelect {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoDialPlansToSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Exchange servers are found.
        /// </summary>
        internal static string ManageDirectoryStrings_NoExchangeServersFound {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoExchangeServersFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Exchange servers are found that have Unified Messaging role installed.
        /// </summary>
        internal static string ManageDirectoryStrings_NoExpansionServersToSelect {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoExpansionServersToSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;strong&gt;No expiry&lt;/strong&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_NoExpiryInterdomainTrustAccount {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoExpiryInterdomainTrustAccount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;strong&gt;No expiry&lt;/strong&gt;, user must change password next logon.
        /// </summary>
        internal static string ManageDirectoryStrings_NoExpiryMustBeChanged {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoExpiryMustBeChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;strong&gt;No expiry&lt;/strong&gt;, smart card required.
        /// </summary>
        internal static string ManageDirectoryStrings_NoExpirySmartCardRequired {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoExpirySmartCardRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No moderator selected.
        /// </summary>
        internal static string ManageDirectoryStrings_NoModeratorSelected {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoModeratorSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        internal static string ManageDirectoryStrings_None {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Non-provisionable device are allowed.
        /// </summary>
        internal static string ManageDirectoryStrings_NonProvisionableDeviceAllowed {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NonProvisionableDeviceAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No policies to select.
        /// </summary>
        internal static string ManageDirectoryStrings_NoPoliciesToSelect {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoPoliciesToSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Policy.
        /// </summary>
        internal static string ManageDirectoryStrings_NoPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No Senders.
        /// </summary>
        internal static string ManageDirectoryStrings_NoSenders {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoSenders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No sender specified.
        /// </summary>
        internal static string ManageDirectoryStrings_NoSenderSpecified {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoSenderSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not delegated.
        /// </summary>
        internal static string ManageDirectoryStrings_NotDelegated {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NotDelegated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Note.
        /// </summary>
        internal static string ManageDirectoryStrings_NoteTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NoteTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notifications.
        /// </summary>
        internal static string ManageDirectoryStrings_Notifications {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Notifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notify all senders when they send messages to this group.
        /// </summary>
        internal static string ManageDirectoryStrings_NotifyAllSenders {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NotifyAllSenders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Notify senders within organisation when they send messages to this group.
        /// </summary>
        internal static string ManageDirectoryStrings_NotifySendersInOrganisation {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NotifySendersInOrganisation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;b&gt;Not locked out.&lt;/b&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_NotLockedOut {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NotLockedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;strong&gt;Num:&lt;/strong&gt; &lt;strong &lt;Control&gt;&gt;&lt;Value&gt; chars&lt;/strong&gt; .
        /// </summary>
        internal static string ManageDirectoryStrings_NumChars {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_NumChars", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Permission will be granted for users with the mailbox to log onto Office 365 portal. This should be used when user is already assigned with Office 365 license. If Office 365 license is not yet assigned, consider granting the permission to the user when assigning Office 365 license from Edit mailbox feature wizard..
        /// </summary>
        internal static string ManageDirectoryStrings_O365AllowedSignInDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_O365AllowedSignInDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Permission will be removed or denied for users with the mailbox to log onto Office 365 portal..
        /// </summary>
        internal static string ManageDirectoryStrings_O365BlockedSignInDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_O365BlockedSignInDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to is not a member of this group.
        /// </summary>
        internal static string ManageDirectoryStrings_ObjectNotBelongToGroup {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ObjectNotBelongToGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Off.
        /// </summary>
        internal static string ManageDirectoryStrings_Off {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Off", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Old Password:.
        /// </summary>
        internal static string ManageDirectoryStrings_OldPasswordColon {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OldPasswordColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only during this time period.
        /// </summary>
        internal static string ManageDirectoryStrings_OnlyDuringThisTimePeriod {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OnlyDuringThisTimePeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automated attendant called directly and entered an invalid input by keypad. These are special situations that would not effect seriously.
        /// </summary>
        internal static string ManageDirectoryStrings_OnlyNumberMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OnlyNumberMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only send during this time period.
        /// </summary>
        internal static string ManageDirectoryStrings_OnlySendDuringThisTimeRange {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OnlySendDuringThisTimeRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only senders in the following list.
        /// </summary>
        internal static string ManageDirectoryStrings_OnlySendersInList {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OnlySendersInList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Only senders inside my organisation.
        /// </summary>
        internal static string ManageDirectoryStrings_OnlySendersInsideMyOrganization {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OnlySendersInsideMyOrganization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Organization Name.
        /// </summary>
        internal static string ManageDirectoryStrings_OrganizationName {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OrganizationName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to link_learn_about_protecting_an_OU_from_accidental_deletion.
        /// </summary>
        internal static string ManageDirectoryStrings_OUInfoLink {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OUInfoLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outlook Mobile Access.
        /// </summary>
        internal static string ManageDirectoryStrings_OutlookMobileAccess {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutlookMobileAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify whether users with this mailbox can use Outlook Mobile Access (OMA).
        /// </summary>
        internal static string ManageDirectoryStrings_OutlookMobileAccessTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutlookMobileAccessTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outlook Web App.
        /// </summary>
        internal static string ManageDirectoryStrings_OutlookWebApp {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutlookWebApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outlook Web App Mailbox Policy.
        /// </summary>
        internal static string ManageDirectoryStrings_OutlookWebAppMailboxPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutlookWebAppMailboxPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outlook Web App Policy.
        /// </summary>
        internal static string ManageDirectoryStrings_OutlookWebAppPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutlookWebAppPolicyCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outlook Web App Properties.
        /// </summary>
        internal static string ManageDirectoryStrings_OutlookWebAppProperties {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutlookWebAppProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify whether users with this mailbox can use Outlook Web App (OWA).
        /// </summary>
        internal static string ManageDirectoryStrings_OutlookWebAppTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutlookWebAppTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call redirect to the number out of the valid range 6000-9999..
        /// </summary>
        internal static string ManageDirectoryStrings_OutOfRangeMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutOfRangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Call redirect to the number out of the valid range 1000-9999..
        /// </summary>
        internal static string ManageDirectoryStrings_OutOfRangeMessageGB {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutOfRangeMessageGB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outside Organization.
        /// </summary>
        internal static string ManageDirectoryStrings_OutsideOrganization {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutsideOrganization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value is outside valid range 1..365.
        /// </summary>
        internal static string ManageDirectoryStrings_OutsideValidRangeError {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_OutsideValidRangeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parent.
        /// </summary>
        internal static string ManageDirectoryStrings_Parent {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Parent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password:.
        /// </summary>
        internal static string ManageDirectoryStrings_PasswordColon {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PasswordColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password expires:.
        /// </summary>
        internal static string ManageDirectoryStrings_PasswordExpires {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PasswordExpires", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Password template:.
        /// </summary>
        internal static string ManageDirectoryStrings_PasswordTemplateColon {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PasswordTemplateColon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Permanently Delete.
        /// </summary>
        internal static string ManageDirectoryStrings_PermanentlyDelete {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PermanentlyDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal Operator extension.
        /// </summary>
        internal static string ManageDirectoryStrings_PersonalOperatorExtension {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PersonalOperatorExtension", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Availability of personal operator extension is useful for calls directly to the automated attendant..
        /// </summary>
        internal static string ManageDirectoryStrings_PersonalOperatorExtensionHelpMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PersonalOperatorExtensionHelpMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone context.
        /// </summary>
        internal static string ManageDirectoryStrings_PhoneContext {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PhoneContext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone number.
        /// </summary>
        internal static string ManageDirectoryStrings_PhoneNumber {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PhoneNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone number.
        /// </summary>
        internal static string ManageDirectoryStrings_PhoneNumberTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PhoneNumberTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PIN settings.
        /// </summary>
        internal static string ManageDirectoryStrings_PinSettingsTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PinSettingsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PIN status.
        /// </summary>
        internal static string ManageDirectoryStrings_PinStatusTitle {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PinStatusTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Post Office.
        /// </summary>
        internal static string ManageDirectoryStrings_POBox {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_POBox", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Policies.
        /// </summary>
        internal static string ManageDirectoryStrings_Policies {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Policies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Policy.
        /// </summary>
        internal static string ManageDirectoryStrings_Policy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Policy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to POP3.
        /// </summary>
        internal static string ManageDirectoryStrings_POP3 {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_POP3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to POP3 Properties.
        /// </summary>
        internal static string ManageDirectoryStrings_Pop3Properties {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Pop3Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify whether users with this mailbox can use Outlook through POP3.
        /// </summary>
        internal static string ManageDirectoryStrings_Pop3Tooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Pop3Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Process Meeting Requests and Responses Originating Outside the Exchange Org.
        /// </summary>
        internal static string ManageDirectoryStrings_ProcessMeetingRequestsAndResponsesOriginatingOutsideTheExchangeOrg {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ProcessMeetingRequestsAndResponsesOriginatingOutsideTheExchangeOrg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prohibit send and receive at:.
        /// </summary>
        internal static string ManageDirectoryStrings_ProhibitSendAndReceiveAt {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ProhibitSendAndReceiveAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;strong&gt;Prohibit send and receive at:&lt;/strong&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_ProhibitSendAndReceiveAtGb {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ProhibitSendAndReceiveAtGb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Prohibit send at:.
        /// </summary>
        internal static string ManageDirectoryStrings_ProhibitSendAt {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ProhibitSendAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;strong&gt;Prohibit send at:&lt;/strong&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_ProhibitSendAtGb {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ProhibitSendAtGb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;b&gt;On hold by&lt;/b&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_PutOnHoldBy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_PutOnHoldBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quota Usage.
        /// </summary>
        internal static string ManageDirectoryStrings_QuotaUsage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_QuotaUsage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to GB.
        /// </summary>
        internal static string ManageDirectoryStrings_QuotaValueGB {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_QuotaValueGB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;a&gt;Raise&lt;/a&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_Raise {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Raise", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Raise Domain Level.
        /// </summary>
        internal static string ManageDirectoryStrings_RaiseDomainLevel {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RaiseDomainLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;b&gt;Note:&lt;/b&gt; Raising the domain functional level is a permanent change. Before you raise the functional level, ensure your domain controllers run the appropriate Windows operating systems. &lt;a&gt;Learn more about raising domain functional level&lt;/a&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_RaiseDomainWarning {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RaiseDomainWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Raise Forest Level.
        /// </summary>
        internal static string ManageDirectoryStrings_RaiseForestLevel {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RaiseForestLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;b&gt;Note:&lt;/b&gt; Raising the forest functional level is a permanent change. Before you raise the functional level, ensure your domain controllers run the appropriate Windows operating systems. &lt;a&gt;Learn more about raising forest functional level&lt;/a&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_RaiseForestWarning {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RaiseForestWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum Receiving message size:.
        /// </summary>
        internal static string ManageDirectoryStrings_ReceivingMessageSize {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ReceivingMessageSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recipients limits.
        /// </summary>
        internal static string ManageDirectoryStrings_RecipientsLimits {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RecipientsLimits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recipients selected: &lt;recipients_count&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_RecipientsSelected {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RecipientsSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm Password:.
        /// </summary>
        internal static string ManageDirectoryStrings_ReEnterPassword {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ReEnterPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reject messages from:.
        /// </summary>
        internal static string ManageDirectoryStrings_RejectMessagesFrom {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RejectMessagesFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove Exchange Attributes.
        /// </summary>
        internal static string ManageDirectoryStrings_RemoveExchangeAttributes {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RemoveExchangeAttributes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove meetings forward notifications to the deleted items folder.
        /// </summary>
        internal static string ManageDirectoryStrings_RemoveMeetingsForwardNotificationsToTheDeletedItemsfolder {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RemoveMeetingsForwardNotificationsToTheDeletedItemsfolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove old meeting requests and responses.
        /// </summary>
        internal static string ManageDirectoryStrings_RemoveOldMeetingRequestsAndResponses {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RemoveOldMeetingRequestsAndResponses", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;p&gt;&lt;meta charset=&quot;utf-8&quot;/&gt; &lt;span lang=&quot;EN-US&quot;&gt;Required field &lt;/span&gt;&lt;/p&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_RequiredFieldMessage {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RequiredFieldMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Require that all senders are authenticated.
        /// </summary>
        internal static string ManageDirectoryStrings_RequireThatAllSendersAreAuthenticated {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RequireThatAllSendersAreAuthenticated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Require user to reset PIN at first sign in.
        /// </summary>
        internal static string ManageDirectoryStrings_RequireUserResetPinFirstSignIn {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RequireUserResetPinFirstSignIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset Password.
        /// </summary>
        internal static string ManageDirectoryStrings_ResetPassword {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ResetPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;p&gt;To verify that the password meets your organization&apos;s password policy requirements before you perform the reset operation, use the &lt;a href=&quot;javascript://Reset password&quot;&gt;reset password example&lt;/a&gt;.&lt;/p&gt;.
        /// </summary>
        internal static string ManageDirectoryStrings_ResetPasswordViewExampleDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ResetPasswordViewExampleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset PIN.
        /// </summary>
        internal static string ManageDirectoryStrings_ResetPIN {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_ResetPIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retention Hold.
        /// </summary>
        internal static string ManageDirectoryStrings_RetentionHold {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RetentionHold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retention Hold.
        /// </summary>
        internal static string ManageDirectoryStrings_RetentionHoldDialogCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RetentionHoldDialogCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retention Hold restricts moving the mailbox between database.
        /// </summary>
        internal static string ManageDirectoryStrings_RetentionHoldTooltip {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RetentionHoldTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retention policy.
        /// </summary>
        internal static string ManageDirectoryStrings_RetentionPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RetentionPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Retention Policy.
        /// </summary>
        internal static string ManageDirectoryStrings_RetentionPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RetentionPolicyCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role assignment policy.
        /// </summary>
        internal static string ManageDirectoryStrings_RoleAssignmentPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RoleAssignmentPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Role Assignment Policy.
        /// </summary>
        internal static string ManageDirectoryStrings_RoleAssignmentPolicyCaption {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RoleAssignmentPolicyCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Round robin mode specifies how voice mail calls are distributed among the receiving unified messaging (UM) servers in the delivery group..
        /// </summary>
        internal static string ManageDirectoryStrings_RoundRobinSelectTypeDescription {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_RoundRobinSelectTypeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Security.
        /// </summary>
        internal static string ManageDirectoryStrings_Security {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_Security", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to See also.
        /// </summary>
        internal static string ManageDirectoryStrings_SeeAlso {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SeeAlso", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Exchange ActiveSync policy.
        /// </summary>
        internal static string ManageDirectoryStrings_SelectActiveSyncPolicy {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectActiveSyncPolicy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Archive Database.
        /// </summary>
        internal static string ManageDirectoryStrings_SelectArchiveDatabase {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectArchiveDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Dial Plan.
        /// </summary>
        internal static string ManageDirectoryStrings_SelectDialPlan {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectDialPlan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Domain Level.
        /// </summary>
        internal static string ManageDirectoryStrings_SelectDomainLevel {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectDomainLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Expansion Server.
        /// </summary>
        internal static string ManageDirectoryStrings_SelectExpansionServer {
            get {
                return ResourceManager.GetString("ManageDirectoryStrings_SelectExpansionServer", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
