/*
 * Builds fixed trees of setting mappings over an ExchangePropertiesElement, and uses them to
 * compare or copy those settings. Each static ExchangePropertiesMapping field pairs a getter
 * lambda and a setter lambda for one member of the element with a name from
 * ExchangePropertiesNames. The static constructor nests BNode instances, grouped under
 * ExchangePropertiesNames labels, into five trees that share those same mapping objects. All holds
 * all 58 mappings, and the other four trees are subsets used as narrower scopes. IsEqual walks a
 * tree's mappings through BNode.EnumerateProps and stops at the first mismatch, while Copy walks
 * All and writes each source value into the destination.
 */
using System.Linq.Expressions;

using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    /// <summary>
    /// Represents hierarchy of exchange properties.
    /// </summary>
    public static class WinPropTree
    {
        #region Exchange properties mappings for arrays

        /// <summary>
        /// Every mapping below has the same shape: a lambda that reads one member of the element, a
        /// lambda that assigns that same member, and a name from ExchangePropertiesNames. Keep the
        /// getter and setter on the same member. Copy pairs Get on the source with Set on the
        /// destination, so a mismatch would copy one setting into another, and IsEqual would test a
        /// value that Copy never carries over. Alias appears in all five trees.
        /// </summary>
        private static readonly ExchangePropertiesMapping GeneralAlias = new ExchangePropertiesMapping(
            c => c.General.AliasEnabled,
            (c, v) => c.General.AliasEnabled = v,
            ExchangePropertiesNames.GeneralAlias);

        /// <summary>
        /// Present in All, UserMailboxEnabled, SectionsUserMailboxEnabled and GroupMailEnabled, but
        /// not in UserContactMailEnabled, so contact-scoped comparisons ignore it.
        /// </summary>
        private static readonly ExchangePropertiesMapping GeneralSimpleDisplayName = new ExchangePropertiesMapping(
            c => c.General.SimpleDisplayNameEnabled,
            (c, b) => c.General.SimpleDisplayNameEnabled = b,
            ExchangePropertiesNames.GeneralSimpleDisplayName);

        /// <summary>
        /// In all five trees, as are Alias, CustomAttributes, both EmailAddresses mappings and
        /// MailTip.
        /// </summary>
        private static readonly ExchangePropertiesMapping GeneralHideFromExAddressList = new ExchangePropertiesMapping(
            c => c.General.HideFromExAddressListEnabled,
            (c, b) => c.General.HideFromExAddressListEnabled = b,
            ExchangePropertiesNames.GeneralHideFromExAddressList);

        /// <summary>
        /// Used only by All and SectionsUserMailboxEnabled, as are AdministrativeGroup and
        /// ArchiveDatabase below; the narrower UserMailboxEnabled tree leaves all three out.
        /// </summary>
        private static readonly ExchangePropertiesMapping GeneralMailboxDatabase = new ExchangePropertiesMapping(
            c => c.General.MailboxDatabaseEnabled,
            (c, b) => c.General.MailboxDatabaseEnabled = b,
            ExchangePropertiesNames.GeneralMailboxDatabase);

        /// <summary>
        /// Like MailboxDatabase, this is kept only in All and SectionsUserMailboxEnabled.
        /// </summary>
        private static readonly ExchangePropertiesMapping GeneralAdministrativeGroup = new ExchangePropertiesMapping(
            c => c.General.AdministrativeGroupEnabled,
            (c, b) => c.General.AdministrativeGroupEnabled = b,
            ExchangePropertiesNames.GeneralAdministrativeGroup);

        private static readonly ExchangePropertiesMapping GeneralArchiveDatabase = new ExchangePropertiesMapping(
            c => c.General.ArchiveDatabase,
            (c, b) => c.General.ArchiveDatabase = b,
            ExchangePropertiesNames.GeneralArchiveDatabase);

        /// <summary>
        /// Only All and GroupMailEnabled include this, together with SendOofMsgToOriginator and
        /// SendDeliveryReports, so these three settings take part in group comparisons but never in
        /// mailbox or contact ones.
        /// </summary>
        private static readonly ExchangePropertiesMapping GeneralExpansionServer = new ExchangePropertiesMapping(
            c => c.General.ExpansionServerEnabled,
            (c, b) => c.General.ExpansionServerEnabled = b,
            ExchangePropertiesNames.GeneralExpansionServer);

        private static readonly ExchangePropertiesMapping GeneralSendOofMsgToOriginator = new ExchangePropertiesMapping(
            c => c.General.SendOofMsgToOriginatorEnabled,
            (c, b) => c.General.SendOofMsgToOriginatorEnabled = b,
            ExchangePropertiesNames.GeneralSendOofMsgToOriginator);

        private static readonly ExchangePropertiesMapping GeneralSendDeliveryReports = new ExchangePropertiesMapping(
            c => c.General.SendDeliveryReportsEnabled,
            (c, b) => c.General.SendDeliveryReportsEnabled = b,
            ExchangePropertiesNames.GeneralSendDeliveryReports);

        /// <summary>
        /// Included by All, SectionsUserMailboxEnabled and UserContactMailEnabled, but not by
        /// UserMailboxEnabled or GroupMailEnabled.
        /// </summary>
        private static readonly ExchangePropertiesMapping GeneralMapiRichTextFormat = new ExchangePropertiesMapping(
            c => c.General.MapiRichTextFormatEnabled,
            (c, b) => c.General.MapiRichTextFormatEnabled = b,
            ExchangePropertiesNames.GeneralMapiRichTextFormat);

        /// <summary>
        /// Last of the eleven General mappings. All eleven sit under the General node of All, while
        /// the other trees keep four, eight, four and seven of them (user mailbox, sections,
        /// contact, group).
        /// </summary>
        private static readonly ExchangePropertiesMapping GeneralCustomAttributes = new ExchangePropertiesMapping(
            c => c.General.CustomAttributesEnabled,
            (c, b) => c.General.CustomAttributesEnabled = b,
            ExchangePropertiesNames.GeneralCustomAttributes);

        /// <summary>
        /// The two EmailAddresses mappings always sit together under the EmailAddressesNode label
        /// in every tree, so any scope compares both or neither.
        /// </summary>
        private static readonly ExchangePropertiesMapping EmailAddresses = new ExchangePropertiesMapping(
            c => c.EmailAddresses.EmailAddressesEnabled,
            (c, b) => c.EmailAddresses.EmailAddressesEnabled = b,
            ExchangePropertiesNames.EmailAddressesProperty);

        private static readonly ExchangePropertiesMapping EmailAddressesAutoUpdateBasedOnPolicy = new ExchangePropertiesMapping(
            c => c.EmailAddresses.AutoUpdateBasedOnPolicyEnabled,
            (c, b) => c.EmailAddresses.AutoUpdateBasedOnPolicyEnabled = b,
            ExchangePropertiesNames.EmailAddressesAutoUpdateBasedOnPolicy);

        /// <summary>
        /// SendAs and SendOnBehalfOf appear in every tree except UserContactMailEnabled; FullAccess
        /// below is also missing from GroupMailEnabled.
        /// </summary>
        private static readonly ExchangePropertiesMapping DelegationSendAs = new ExchangePropertiesMapping(
            c => c.Delegation.SendAsEnabled,
            (c, b) => c.Delegation.SendAsEnabled = b,
            ExchangePropertiesNames.DelegationSendAs);

        private static readonly ExchangePropertiesMapping DelegationSendOnBehalfOf = new ExchangePropertiesMapping(
            c => c.Delegation.SendOnBehalfOfEnabled,
            (c, b) => c.Delegation.SendOnBehalfOfEnabled = b,
            ExchangePropertiesNames.DelegationSendOnBehalfOf);

        /// <summary>
        /// Only All, UserMailboxEnabled and SectionsUserMailboxEnabled include this, so a
        /// group-scoped comparison ignores a difference here.
        /// </summary>
        private static readonly ExchangePropertiesMapping DelegationFullAccess = new ExchangePropertiesMapping(
            c => c.Delegation.FullAccessEnabled,
            (c, b) => c.Delegation.FullAccessEnabled = b,
            ExchangePropertiesNames.DelegationFullAccess);

        /// <summary>
        /// UsageInfo and LastLogon are in All and SectionsUserMailboxEnabled only. StorageQuotas
        /// and DeletedItemsRetention are also in UserMailboxEnabled.
        /// </summary>
        private static readonly ExchangePropertiesMapping MailboxUsageUsageInfo = new ExchangePropertiesMapping(
            c => c.MailboxUsage.UsageInfoEnabled,
            (c, b) => c.MailboxUsage.UsageInfoEnabled = b,
            ExchangePropertiesNames.MailboxUsageUsageInfo);

        /// <summary>
        /// Included in All and SectionsUserMailboxEnabled only, so the UserMailboxEnabled scope
        /// does not compare this member.
        /// </summary>
        private static readonly ExchangePropertiesMapping MailboxUsageLastLogon = new ExchangePropertiesMapping(
            c => c.MailboxUsage.LastLogonEnabled,
            (c, b) => c.MailboxUsage.LastLogonEnabled = b,
            ExchangePropertiesNames.MailboxUsageLastLogon);

        private static readonly ExchangePropertiesMapping MailboxUsageStorageQuotas = new ExchangePropertiesMapping(
            c => c.MailboxUsage.StorageQuotasEnabled,
            (c, b) => c.MailboxUsage.StorageQuotasEnabled = b,
            ExchangePropertiesNames.MailboxUsageStorageQuotas);

        private static readonly ExchangePropertiesMapping MailboxUsageDeletedItemsRetention = new ExchangePropertiesMapping(
            c => c.MailboxUsage.DeletedItemsRetentionEnabled,
            (c, b) => c.MailboxUsage.DeletedItemsRetentionEnabled = b,
            ExchangePropertiesNames.MailboxUsageDeletedItemsRetention);

        /// <summary>
        /// Added directly under every root without a group label. CalendarSettings is the only
        /// other mapping placed that way.
        /// </summary>
        private static readonly ExchangePropertiesMapping MailTip = new ExchangePropertiesMapping(
            c => c.MailTip.Enabled,
            (c, b) => c.MailTip.Enabled = b,
            ExchangePropertiesNames.MailTip);

        /// <summary>
        /// This flag lives under DeliveryManagement and is separate from the top-level
        /// MailFlowSettings.MessageDeliveryRestrictions flag and from the one under
        /// MailboxFeaturesSettings.MailFlowSettings. The trees choose among them: only All and
        /// GroupMailEnabled use this DeliveryManagement pair.
        /// </summary>
        private static readonly ExchangePropertiesMapping DeliveryManagementAcceptMessagesFrom = new ExchangePropertiesMapping(
            c => c.DeliveryManagement.AcceptMessagesFromEnabled,
            (c, b) => c.DeliveryManagement.AcceptMessagesFromEnabled = b,
            ExchangePropertiesNames.DeliveryManagementAcceptMessagesFrom);

        private static readonly ExchangePropertiesMapping DeliveryManagementRejectMessagesFrom = new ExchangePropertiesMapping(
            c => c.DeliveryManagement.RejectMessagesFromEnabled,
            (c, b) => c.DeliveryManagement.RejectMessagesFromEnabled = b,
            ExchangePropertiesNames.DeliveryManagementRejectMessagesFrom);

        /// <summary>
        /// The three MessageApproval mappings are used only by All and GroupMailEnabled.
        /// </summary>
        private static readonly ExchangePropertiesMapping MessageApprovalModerators = new ExchangePropertiesMapping(
            c => c.MessageApproval.ModeratorsEnabled,
            (c, b) => c.MessageApproval.ModeratorsEnabled = b,
            ExchangePropertiesNames.MessageApprovalModerators);

        private static readonly ExchangePropertiesMapping MessageApprovalDontRequireMsgApproval = new ExchangePropertiesMapping(
            c => c.MessageApproval.DontRequireMsgApprovalEnabled,
            (c, b) => c.MessageApproval.DontRequireMsgApprovalEnabled = b,
            ExchangePropertiesNames.MessageApprovalDontRequireMsgApproval);

        private static readonly ExchangePropertiesMapping MessageApprovalNotifications = new ExchangePropertiesMapping(
            c => c.MessageApproval.NotificationsEnabled,
            (c, b) => c.MessageApproval.NotificationsEnabled = b,
            ExchangePropertiesNames.MessageApprovalNotifications);

        /// <summary>
        /// Top-level mail flow size limits. All, SectionsUserMailboxEnabled, UserContactMailEnabled
        /// and GroupMailEnabled use both size mappings. UserMailboxEnabled uses neither and
        /// includes the MailboxFeaturesSettings size mappings instead.
        /// </summary>
        private static readonly ExchangePropertiesMapping MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize = new ExchangePropertiesMapping(
            c => c.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled,
            (c, b) => c.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled = b,
            ExchangePropertiesNames.MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize);

        private static readonly ExchangePropertiesMapping MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize = new ExchangePropertiesMapping(
            c => c.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled,
            (c, b) => c.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled = b,
            ExchangePropertiesNames.MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize);

        /// <summary>
        /// The top-level delivery restriction pair is in All, SectionsUserMailboxEnabled and
        /// UserContactMailEnabled. GroupMailEnabled drops it and uses the DeliveryManagement pair.
        /// </summary>
        private static readonly ExchangePropertiesMapping MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom = new ExchangePropertiesMapping(
            c => c.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled,
            (c, b) => c.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = b,
            ExchangePropertiesNames.MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom);

        private static readonly ExchangePropertiesMapping MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom = new ExchangePropertiesMapping(
            c => c.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled,
            (c, b) => c.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled = b,
            ExchangePropertiesNames.MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom);

        /// <summary>
        /// Placed directly under the root, and present only in All and the two user mailbox trees.
        /// </summary>
        private static readonly ExchangePropertiesMapping CalendarSettings = new ExchangePropertiesMapping(
            c => c.CalendarSettings.Enabled,
            (c, b) => c.CalendarSettings.Enabled = b,
            ExchangePropertiesNames.CalendarSettings);

        /// <summary>
        /// The three AutomaticReplies mappings appear in All and in both user mailbox trees, never
        /// in the contact or group trees.
        /// </summary>
        private static readonly ExchangePropertiesMapping AutomaticRepliesSettingsTimePeriod = new ExchangePropertiesMapping(
            c => c.AutomaticRepliesSettings.TimePeriodEnabled,
            (c, b) => c.AutomaticRepliesSettings.TimePeriodEnabled = b,
            ExchangePropertiesNames.AutomaticRepliesSettingsTimePeriod);

        private static readonly ExchangePropertiesMapping AutomaticRepliesSettingsInsideMyOrganisation = new ExchangePropertiesMapping(
            c => c.AutomaticRepliesSettings.InsideMyOrganisationEnabled,
            (c, b) => c.AutomaticRepliesSettings.InsideMyOrganisationEnabled = b,
            ExchangePropertiesNames.AutomaticRepliesSettingsInsideMyOrganisation);

        private static readonly ExchangePropertiesMapping AutomaticRepliesSettingsOutsideMyOrganisation = new ExchangePropertiesMapping(
            c => c.AutomaticRepliesSettings.OutsideMyOrganisationEnabled,
            (c, b) => c.AutomaticRepliesSettings.OutsideMyOrganisationEnabled = b,
            ExchangePropertiesNames.AutomaticRepliesSettingsOutsideMyOrganisation);

        /// <summary>
        /// The five Policies mappings, the thirteen Features mappings and the six mail flow
        /// mappings under MailboxFeaturesSettings form the MailboxFeatures group. All,
        /// UserMailboxEnabled and SectionsUserMailboxEnabled each carry that group in full, with
        /// the same sibling order, 24 mappings in all.
        /// </summary>
        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesManagedFolderPolicy = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Policies.ManagedFolderPolicyEnabled,
            (c, b) => c.MailboxFeaturesSettings.Policies.ManagedFolderPolicyEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesManagedFolderPolicy);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesSharingPolicy = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Policies.SharingPolicyEnabled,
            (c, b) => c.MailboxFeaturesSettings.Policies.SharingPolicyEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesSharingPolicy);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Policies.RoleAssignmentPolicyEnabled,
            (c, b) => c.MailboxFeaturesSettings.Policies.RoleAssignmentPolicyEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesRetentionPolicy = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Policies.RetentionPolicyEnabled,
            (c, b) => c.MailboxFeaturesSettings.Policies.RetentionPolicyEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesRetentionPolicy);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesAddressBookPolicy = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Policies.AddressBookPolicyEnabled,
            (c, b) => c.MailboxFeaturesSettings.Policies.AddressBookPolicyEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesAddressBookPolicy);

        /// <summary>
        /// The Features mappings are declared in a different order from the one in which they are
        /// added to the trees, where UnifiedMessaging comes first; the trees, not this list, set
        /// the node order.
        /// </summary>
        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesOutlookWebApp = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.OutlookWebAppEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.OutlookWebAppEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesOutlookWebApp);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesExchangeActiveSync = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.ExchangeActiveSyncEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.ExchangeActiveSyncEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesExchangeActiveSync);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesOwaForDevices = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.OwaForDevicesEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.OwaForDevicesEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesOwaForDevices);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesUnifiedMessaging = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.UnifiedMessagingEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.UnifiedMessagingEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesUnifiedMessaging);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesMapi = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.MapiEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.MapiEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesMapi);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesPop3 = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.Pop3Enabled,
            (c, b) => c.MailboxFeaturesSettings.Features.Pop3Enabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesPop3);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesImap = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.ImapEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.ImapEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesImap);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesArchiving = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.ArchivingEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.ArchivingEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesArchiving);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesOutlookMobileAccess = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.OutlookMobileAccessEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.OutlookMobileAccessEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesOutlookMobileAccess);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesUserInitiatedSynch = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.UserInitiatedSynchEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.UserInitiatedSynchEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesUserInitiatedSynch);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesUpToDateNotifications = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.UpToDateNotificationsEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.UpToDateNotificationsEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesUpToDateNotifications);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesRetentionHold = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.RetentionHoldEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.RetentionHoldEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesRetentionHold);

        private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesLitigationHold = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.Features.LitigationHoldEnabled,
            (c, b) => c.MailboxFeaturesSettings.Features.LitigationHoldEnabled = b,
            ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesLitigationHold);

        /// <summary>
        /// These six reach through MailboxFeaturesSettings.MailFlowSettings, a different object
        /// path from the top-level MailFlowSettings mappings above. Their tree nodes still reuse
        /// the same MailFlowSettings, MessageSizeRestrictions and MessageDeliveryRestrictions
        /// labels, so a label alone does not identify a node.
        /// </summary>
        private static readonly ExchangePropertiesMapping MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.MailFlowSettings.DeliveryOptions.ForwardingAddressEnabled,
            (c, b) => c.MailboxFeaturesSettings.MailFlowSettings.DeliveryOptions.ForwardingAddressEnabled = b,
            ExchangePropertiesNames.MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress);

        /// <summary>
        /// The DeliveryOptions pair exists only on the MailboxFeaturesSettings path and has no
        /// top-level counterpart declared here, so the contact and group trees contain no
        /// DeliveryOptions entries.
        /// </summary>
        private static readonly ExchangePropertiesMapping MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.MailFlowSettings.DeliveryOptions.RecipientsLimitsEnabled,
            (c, b) => c.MailboxFeaturesSettings.MailFlowSettings.DeliveryOptions.RecipientsLimitsEnabled = b,
            ExchangePropertiesNames.MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits);

        private static readonly ExchangePropertiesMapping MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled,
            (c, b) => c.MailboxFeaturesSettings.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled = b,
            ExchangePropertiesNames.MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize);

        private static readonly ExchangePropertiesMapping MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled,
            (c, b) => c.MailboxFeaturesSettings.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled = b,
            ExchangePropertiesNames.MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize);

        private static readonly ExchangePropertiesMapping MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled,
            (c, b) => c.MailboxFeaturesSettings.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = b,
            ExchangePropertiesNames.MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom);

        private static readonly ExchangePropertiesMapping MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages = new ExchangePropertiesMapping(
            c => c.MailboxFeaturesSettings.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled,
            (c, b) => c.MailboxFeaturesSettings.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled = b,
            ExchangePropertiesNames.MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages);

        #endregion

        /// <summary>
        /// Roots of the five trees, assigned once in the static constructor; readonly fixes these
        /// references after construction.
        /// </summary>
        private static readonly BNode all;
        private static readonly BNode userMailboxEnabled;
        private static readonly BNode sectionsUserMailboxEnabled;
        private static readonly BNode userContactMailEnabled;
        private static readonly BNode groupMailEnabled;

        /// <summary>
        /// All properties of Exchange user mailbox object.
        /// </summary>
        public static BNode All
        {
            // Returns the tree that holds every mapping declared above exactly once, 58 in total.
            // Copy and the two-argument IsEqual both use it.
            get { return all; }
        }

        /// <summary>
        /// All properties of Exchange user mailbox object.
        /// </summary>
        public static BNode UserMailboxEnabled
        {
            // Returns the 40-mapping tree: four General entries, two MailboxUsage entries, both
            // EmailAddresses entries, the full MailboxFeatures group, CalendarSettings, MailTip,
            // Delegation and AutomaticReplies. It has no top-level MailFlowSettings,
            // DeliveryManagement or MessageApproval groups.
            get { return userMailboxEnabled; }
        }

        /// <summary>
        /// All properties of Exchange user mailbox object with exclusion of advanced security.
        /// </summary>
        public static BNode SectionsUserMailboxEnabled
        {
            // Returns the 50-mapping tree. It is like UserMailboxEnabled but adds eight General
            // entries, all four MailboxUsage entries and the four top-level MailFlowSettings
            // mappings. It still omits ExpansionServer, SendOofMsgToOriginator,
            // SendDeliveryReports, DeliveryManagement and MessageApproval.
            get { return sectionsUserMailboxEnabled; }
        }

        /// <summary>
        /// All properties of Exchange user mail contact object.
        /// </summary>
        public static BNode UserContactMailEnabled
        {
            // Returns the 11-mapping tree: Alias, MapiRichTextFormat, HideFromExAddressList and
            // CustomAttributes, both EmailAddresses entries, the four top-level MailFlowSettings
            // mappings and MailTip.
            get { return userContactMailEnabled; }
        }

        /// <summary>
        /// All properties of Exchange group object.
        /// </summary>
        public static BNode GroupMailEnabled
        {
            // Returns the 19-mapping tree: seven General entries, both EmailAddresses entries, the
            // two top-level size limits, MailTip, SendAs and SendOnBehalfOf, both
            // DeliveryManagement entries and the three MessageApproval entries.
            get { return groupMailEnabled; }
        }

        /// <summary>
        /// Checks if two Exchange mailboxes properties are equal.
        /// </summary>
        /// <param name="first">The first mailbox properties.</param>
        /// <param name="second">The second mailbox properties.</param>
        /// <returns><see langword="true"/> if properties are equal; otherwise <see langword="false" />.</returns>
        public static bool IsEqual(ExchangePropertiesElement first, ExchangePropertiesElement second)
        {
            // Delegates to the scoped overload with All, so all 58 mappings must match. A
            // difference in any setting makes the result false, unlike a narrower scope.
            if (IsEqual(All, first, second))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if two set of exchange mailboxes properties are equal.
        /// </summary>
        /// <param name="scope">Properties scope.</param>
        /// <param name="first">The first mailbox properties.</param>
        /// <param name="second">The second mailbox properties.</param>
        /// <returns><see langword="true"/> if specified sets of properties are equal; otherwise <see langword="false" />.</returns>
        public static bool IsEqual(BNode scope, ExchangePropertiesElement first, ExchangePropertiesElement second)
        {
            // Only the mappings that BNode.EnumerateProps yields for scope are compared. For
            // example, two elements that differ only in DelegationFullAccess are equal under
            // GroupMailEnabled, which lacks that mapping, but unequal under All.
            foreach (ExchangePropertiesMapping map in BNode.EnumerateProps(scope))
            {
                // Compares with != the values that each mapping's getter returns for the two
                // elements; the loop stops at the first mapping whose values differ.
                if (map.Get(first) != map.Get(second))
                {
                    return false;
                }
            }
            // Reached only when no mapping differed, which includes a scope that yields no
            // mappings at all.
            return true;
        }

        /// <summary>
        /// Copy all Exchange mailbox properties from source to destination.
        /// </summary>
        /// <param name="src">The source mailbox properties.</param>
        /// <param name="dst">The destination mailbox properties.</param>
        public static void Copy(ExchangePropertiesElement src, ExchangePropertiesElement dst)
        {
            // Always walks All, so this method has no scoped form: every mapping is written to
            // dst, including ones that a narrower tree would ignore.
            foreach (ExchangePropertiesMapping map in BNode.EnumerateProps(All))
            {
                // src is only read and dst only written. Each setter lambda above assigns a
                // different member, so no step of the loop overwrites an earlier one, and the
                // order that EnumerateProps uses does not change the result.
                map.Set(dst, map.Get(src));
            }
        }

        /// <summary>
        /// The runtime runs this once, before the first use of any static member, and after the
        /// mapping field initializers have run in textual order. That ordering is why every mapping
        /// passed to a BNode here is already assigned; creating a mapping in this body after the
        /// tree that uses it would hand that tree a null.
        /// </summary>
        static WinPropTree()
        {
            #region Initialization of exchanges properties nodes

            // Nodes are built either from a label plus child nodes, forming a group, or from a
            // single mapping, forming a leaf. Each tree gets its own BNode instances, but the
            // leaves wrap the same shared mapping objects. The root is built with string.Empty as
            // its label and the top-level groups as its children.
            all = new BNode(
                string.Empty,
                new BNode(ExchangePropertiesNames.General, new BNode(GeneralAlias), new BNode(GeneralSimpleDisplayName),
                          new BNode(GeneralExpansionServer), new BNode(GeneralMapiRichTextFormat), new BNode(GeneralHideFromExAddressList),
                          new BNode(GeneralSendOofMsgToOriginator), new BNode(GeneralSendDeliveryReports), new BNode(GeneralMailboxDatabase),
                          new BNode(GeneralAdministrativeGroup), new BNode(GeneralArchiveDatabase), new BNode(GeneralCustomAttributes)),
                new BNode(ExchangePropertiesNames.MailboxUsage, new BNode(MailboxUsageUsageInfo), new BNode(MailboxUsageLastLogon),
                          new BNode(MailboxUsageStorageQuotas), new BNode(MailboxUsageDeletedItemsRetention)),
                new BNode(ExchangePropertiesNames.EmailAddressesNode, new BNode(EmailAddresses), new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
                new BNode(ExchangePropertiesNames.MailFlowSettings,
                          new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
                                    new BNode(MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
                                    new BNode(MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
                          new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
                                    new BNode(MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
                                    new BNode(MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom))),
                new BNode(ExchangePropertiesNames.MailboxFeatures,
                          new BNode(ExchangePropertiesNames.Policy,
                                    new BNode(MailboxFeaturesSettingsPoliciesManagedFolderPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesSharingPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesRetentionPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesAddressBookPolicy)),
                          new BNode(ExchangePropertiesNames.Features,
                                    new BNode(MailboxFeaturesSettingsFeaturesUnifiedMessaging),
                                    new BNode(MailboxFeaturesSettingsFeaturesExchangeActiveSync),
                                    new BNode(MailboxFeaturesSettingsFeaturesOwaForDevices),
                                    new BNode(MailboxFeaturesSettingsFeaturesOutlookMobileAccess),
                                    new BNode(MailboxFeaturesSettingsFeaturesUserInitiatedSynch),
                                    new BNode(MailboxFeaturesSettingsFeaturesUpToDateNotifications),
                                    new BNode(MailboxFeaturesSettingsFeaturesOutlookWebApp),
                                    new BNode(MailboxFeaturesSettingsFeaturesImap),
                                    new BNode(MailboxFeaturesSettingsFeaturesPop3),
                                    new BNode(MailboxFeaturesSettingsFeaturesMapi),
                                    new BNode(MailboxFeaturesSettingsFeaturesRetentionHold),
                                    new BNode(MailboxFeaturesSettingsFeaturesLitigationHold),
                                    new BNode(MailboxFeaturesSettingsFeaturesArchiving)),
                          new BNode(ExchangePropertiesNames.MailFlowSettings,
                                    new BNode(ExchangePropertiesNames.DeliveryOptions,
                                              new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress),
                                              new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits)),
                                    new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
                                              new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
                                              new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
                                    new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
                                              new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
                                              new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages)))),
                new BNode(CalendarSettings),
                new BNode(MailTip),
                new BNode(ExchangePropertiesNames.Delegation, new BNode(DelegationSendAs), new BNode(DelegationSendOnBehalfOf), new BNode(DelegationFullAccess)),
                new BNode(ExchangePropertiesNames.AutomaticReplies, new BNode(AutomaticRepliesSettingsTimePeriod), new BNode(AutomaticRepliesSettingsInsideMyOrganisation), new BNode(AutomaticRepliesSettingsOutsideMyOrganisation)),
                new BNode(ExchangePropertiesNames.DeliveryManagement, new BNode(DeliveryManagementAcceptMessagesFrom),
                    new BNode(DeliveryManagementRejectMessagesFrom)),
                new BNode(ExchangePropertiesNames.MessageApproval, new BNode(MessageApprovalModerators),
                    new BNode(MessageApprovalDontRequireMsgApproval), new BNode(MessageApprovalNotifications))
            );

            // Built like All, but with smaller General and MailboxUsage groups and without the
            // top-level MailFlowSettings, DeliveryManagement and MessageApproval groups.
            userMailboxEnabled = new BNode(
                string.Empty,
                new BNode(ExchangePropertiesNames.General, new BNode(GeneralAlias), new BNode(GeneralSimpleDisplayName),
                          new BNode(GeneralHideFromExAddressList), new BNode(GeneralCustomAttributes)),
                new BNode(ExchangePropertiesNames.MailboxUsage, new BNode(MailboxUsageStorageQuotas), new BNode(MailboxUsageDeletedItemsRetention)),
                new BNode(ExchangePropertiesNames.EmailAddressesNode, new BNode(EmailAddresses), new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
                new BNode(ExchangePropertiesNames.MailboxFeatures,
                          new BNode(ExchangePropertiesNames.Policy, new BNode(MailboxFeaturesSettingsPoliciesManagedFolderPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesSharingPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesRetentionPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesAddressBookPolicy)),
                          new BNode(ExchangePropertiesNames.Features,
                                    new BNode(MailboxFeaturesSettingsFeaturesUnifiedMessaging),
                                    new BNode(MailboxFeaturesSettingsFeaturesExchangeActiveSync),
                                    new BNode(MailboxFeaturesSettingsFeaturesOwaForDevices),
                                    new BNode(MailboxFeaturesSettingsFeaturesOutlookMobileAccess),
                                    new BNode(MailboxFeaturesSettingsFeaturesUserInitiatedSynch),
                                    new BNode(MailboxFeaturesSettingsFeaturesUpToDateNotifications),
                                    new BNode(MailboxFeaturesSettingsFeaturesOutlookWebApp),
                                    new BNode(MailboxFeaturesSettingsFeaturesImap),
                                    new BNode(MailboxFeaturesSettingsFeaturesPop3),
                                    new BNode(MailboxFeaturesSettingsFeaturesMapi),
                                    new BNode(MailboxFeaturesSettingsFeaturesRetentionHold),
                                    new BNode(MailboxFeaturesSettingsFeaturesLitigationHold),
                                    new BNode(MailboxFeaturesSettingsFeaturesArchiving)),
                          new BNode(ExchangePropertiesNames.MailFlowSettings,
                                    new BNode(ExchangePropertiesNames.DeliveryOptions,
                                              new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress),
                                              new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits)),
                                    new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
                                              new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
                                              new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
                                    new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
                                              new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
                                              new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages)))),
                new BNode(CalendarSettings),
                new BNode(MailTip),
                new BNode(ExchangePropertiesNames.Delegation, new BNode(DelegationSendAs), new BNode(DelegationSendOnBehalfOf), new BNode(DelegationFullAccess)),
                new BNode(ExchangePropertiesNames.AutomaticReplies, new BNode(AutomaticRepliesSettingsTimePeriod), new BNode(AutomaticRepliesSettingsInsideMyOrganisation), new BNode(AutomaticRepliesSettingsOutsideMyOrganisation))
            );

            // This tree places MailFlowSettings before EmailAddressesNode, unlike All. The same 50
            // mappings in another order would still compare the same way, because IsEqual requires
            // every mapping to match.
            sectionsUserMailboxEnabled = new BNode(
                string.Empty,
                new BNode(ExchangePropertiesNames.General, new BNode(GeneralAlias), new BNode(GeneralSimpleDisplayName), new BNode(GeneralMapiRichTextFormat),
                          new BNode(GeneralHideFromExAddressList), new BNode(GeneralMailboxDatabase), new BNode(GeneralAdministrativeGroup),
                          new BNode(GeneralArchiveDatabase), new BNode(GeneralCustomAttributes)),
                new BNode(ExchangePropertiesNames.MailboxUsage, new BNode(MailboxUsageUsageInfo), new BNode(MailboxUsageLastLogon),
                          new BNode(MailboxUsageStorageQuotas), new BNode(MailboxUsageDeletedItemsRetention)),
                new BNode(ExchangePropertiesNames.MailFlowSettings,
                          new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
                                    new BNode(MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
                                    new BNode(MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
                          new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
                                    new BNode(MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
                                    new BNode(MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom))),
                new BNode(ExchangePropertiesNames.EmailAddressesNode, new BNode(EmailAddresses), new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
                new BNode(ExchangePropertiesNames.MailboxFeatures,
                          new BNode(ExchangePropertiesNames.Policy,
                                    new BNode(MailboxFeaturesSettingsPoliciesManagedFolderPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesSharingPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesRetentionPolicy),
                                    new BNode(MailboxFeaturesSettingsPoliciesAddressBookPolicy)),
                          new BNode(ExchangePropertiesNames.Features,
                                    new BNode(MailboxFeaturesSettingsFeaturesUnifiedMessaging),
                                    new BNode(MailboxFeaturesSettingsFeaturesExchangeActiveSync),
                                    new BNode(MailboxFeaturesSettingsFeaturesOwaForDevices),
                                    new BNode(MailboxFeaturesSettingsFeaturesOutlookMobileAccess),
                                    new BNode(MailboxFeaturesSettingsFeaturesUserInitiatedSynch),
                                    new BNode(MailboxFeaturesSettingsFeaturesUpToDateNotifications),
                                    new BNode(MailboxFeaturesSettingsFeaturesOutlookWebApp),
                                    new BNode(MailboxFeaturesSettingsFeaturesImap),
                                    new BNode(MailboxFeaturesSettingsFeaturesPop3),
                                    new BNode(MailboxFeaturesSettingsFeaturesMapi),
                                    new BNode(MailboxFeaturesSettingsFeaturesRetentionHold),
                                    new BNode(MailboxFeaturesSettingsFeaturesLitigationHold),
                                    new BNode(MailboxFeaturesSettingsFeaturesArchiving)),
                          new BNode(ExchangePropertiesNames.MailFlowSettings,
                                    new BNode(ExchangePropertiesNames.DeliveryOptions,
                                              new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress),
                                              new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits)),
                                    new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
                                              new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
                                              new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
                                    new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
                                              new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
                                              new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages)))),
                new BNode(CalendarSettings),
                new BNode(MailTip),
                new BNode(ExchangePropertiesNames.Delegation, new BNode(DelegationSendAs), new BNode(DelegationSendOnBehalfOf), new BNode(DelegationFullAccess)),
                new BNode(ExchangePropertiesNames.AutomaticReplies, new BNode(AutomaticRepliesSettingsTimePeriod), new BNode(AutomaticRepliesSettingsInsideMyOrganisation), new BNode(AutomaticRepliesSettingsOutsideMyOrganisation))
            );

            // The smallest tree: it has no MailboxUsage, MailboxFeatures, CalendarSettings,
            // Delegation or AutomaticReplies nodes.
            userContactMailEnabled = new BNode(
                string.Empty,
                new BNode(ExchangePropertiesNames.General, new BNode(GeneralAlias), new BNode(GeneralMapiRichTextFormat),
                          new BNode(GeneralHideFromExAddressList), new BNode(GeneralCustomAttributes)),
                new BNode(ExchangePropertiesNames.EmailAddressesNode, new BNode(EmailAddresses), new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
                new BNode(ExchangePropertiesNames.MailFlowSettings,
                          new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
                                    new BNode(MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
                                    new BNode(MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
                          new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
                                    new BNode(MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
                                    new BNode(MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom))),
                new BNode(MailTip)
            );

            // Here the MailFlowSettings group holds only MessageSizeRestrictions, and Delegation
            // holds two of its three mappings. DeliveryManagement and MessageApproval appear in no
            // tree except this one and All.
            groupMailEnabled = new BNode(
                string.Empty,
                new BNode(ExchangePropertiesNames.General, new BNode(GeneralAlias), new BNode(GeneralSimpleDisplayName), new BNode(GeneralExpansionServer),
                          new BNode(GeneralHideFromExAddressList), new BNode(GeneralSendOofMsgToOriginator), new BNode(GeneralSendDeliveryReports),
                          new BNode(GeneralCustomAttributes)),
                new BNode(ExchangePropertiesNames.EmailAddressesNode, new BNode(EmailAddresses), new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
                new BNode(ExchangePropertiesNames.MailFlowSettings,
                          new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
                                    new BNode(MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
                                    new BNode(MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize))),
                new BNode(MailTip),
                new BNode(ExchangePropertiesNames.Delegation, new BNode(DelegationSendAs), new BNode(DelegationSendOnBehalfOf)),
                new BNode(ExchangePropertiesNames.DeliveryManagement, new BNode(DeliveryManagementAcceptMessagesFrom),
                    new BNode(DeliveryManagementRejectMessagesFrom)),
                new BNode(ExchangePropertiesNames.MessageApproval, new BNode(MessageApprovalModerators),
                    new BNode(MessageApprovalDontRequireMsgApproval), new BNode(MessageApprovalNotifications))
            );
            #endregion
        }
    }
}
