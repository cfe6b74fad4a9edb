/*
 * Builds a fixed catalogue of on/off flags held in an ExchangePropertiesElement and arranges them
 * into named trees, so callers can compare or copy many flags in one call. Each
 * ExchangePropertiesMapping field pairs a getter expression and a setter lambda for one nested
 * bool with a name from ExchangePropertiesNames. The same mapping instances are then reused as
 * leaves in several BNode trees. The All tree holds every mapping, and the four other trees each
 * hold a smaller subset exposed under an object-kind name. IsEqual walks the mappings of a chosen
 * tree and stops at the first flag that differs, while Copy moves every flag in All from one
 * element to another.
 */
using System;
using System.Linq.Expressions;
using Daldalio.Adaxes.Web.Resources;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
	/// <summary>
	/// Holds no instance state: every member is static and readonly, so the mappings and trees are
	/// built once by the static initializer and shared by every caller. C# runs static field
	/// initializers in the order they appear in the source, which is why all mapping fields come
	/// before the trees that reference them. Moving a tree field above a mapping it uses would make
	/// that tree capture null instead of the mapping.
	/// </summary>
	public static class WinPropTree
	{
		// General group.
		#region Property bindings.
		private static readonly ExchangePropertiesMapping GeneralAlias = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.AliasEnabled),
			(c, v) => { c.General.AliasEnabled = v; },
			ExchangePropertiesNames.GeneralAlias
		);

		/// <summary>
		/// Every mapping has the same three parts. The getter is passed as an expression tree
		/// because of the explicit Expression cast, the setter is a lambda whose parameter types
		/// are inferred from the constructor, and the name comes from ExchangePropertiesNames. The
		/// getter and setter must name the same nested member; they are written out separately, so
		/// a mismatch would let Copy read one flag and write another.
		/// </summary>
		private static readonly ExchangePropertiesMapping GeneralSimpleDisplayName = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.SimpleDisplayNameEnabled),
			(c, b) => { c.General.SimpleDisplayNameEnabled = b; },
			ExchangePropertiesNames.GeneralSimpleDisplayName
		);

		/// <summary>
		/// Listed in all five trees below, like GeneralAlias, GeneralCustomAttributes and the
		/// EmailAddresses pair, so it is compared whichever of the exposed scopes is used.
		/// </summary>
		private static readonly ExchangePropertiesMapping GeneralHideFromExAddressList = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.HideFromExAddressListEnabled),
			(c, b) => { c.General.HideFromExAddressListEnabled = b; },
			ExchangePropertiesNames.GeneralHideFromExAddressList
		);

		/// <summary>
		/// Only the All and SectionsUserMailboxEnabled trees contain this mapping, together with
		/// GeneralAdministrativeGroup and GeneralArchiveDatabase below.
		/// </summary>
		private static readonly ExchangePropertiesMapping GeneralMailboxDatabase = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.MailboxDatabaseEnabled),
			(c, b) => { c.General.MailboxDatabaseEnabled = b; },
			ExchangePropertiesNames.GeneralMailboxDatabase
		);

		private static readonly ExchangePropertiesMapping GeneralAdministrativeGroup = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.AdministrativeGroupEnabled),
			(c, b) => { c.General.AdministrativeGroupEnabled = b; },
			ExchangePropertiesNames.GeneralAdministrativeGroup
		);

		/// <summary>
		/// Unlike its neighbours, the getter and setter here use the member ArchiveDatabase with no
		/// Enabled suffix. Both lambdas name that same member, so reading and copying act on one
		/// value.
		/// </summary>
		private static readonly ExchangePropertiesMapping GeneralArchiveDatabase = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.ArchiveDatabase),
			(c, b) => { c.General.ArchiveDatabase = b; },
			ExchangePropertiesNames.GeneralArchiveDatabase
		);

		/// <summary>
		/// Appears only in All and in the group tree, as do GeneralSendOofMsgToOriginator and
		/// GeneralSendDeliveryReports. Scopes built from the mailbox or contact trees therefore
		/// leave these three flags out.
		/// </summary>
		private static readonly ExchangePropertiesMapping GeneralExpansionServer = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.ExpansionServerEnabled),
			(c, b) => { c.General.ExpansionServerEnabled = b; },
			ExchangePropertiesNames.GeneralExpansionServer
		);

		private static readonly ExchangePropertiesMapping GeneralSendOofMsgToOriginator = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.SendOofMsgToOriginatorEnabled),
			(c, b) => { c.General.SendOofMsgToOriginatorEnabled = b; },
			ExchangePropertiesNames.GeneralSendOofMsgToOriginator
		);

		private static readonly ExchangePropertiesMapping GeneralSendDeliveryReports = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.SendDeliveryReportsEnabled),
			(c, b) => { c.General.SendDeliveryReportsEnabled = b; },
			ExchangePropertiesNames.GeneralSendDeliveryReports
		);

		/// <summary>
		/// Included in All, SectionsUserMailboxEnabled and UserContactMailEnabled, but in neither
		/// UserMailboxEnabled nor GroupMailEnabled.
		/// </summary>
		private static readonly ExchangePropertiesMapping GeneralMapiRichTextFormat = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.MapiRichTextFormatEnabled),
			(c, b) => { c.General.MapiRichTextFormatEnabled = b; },
			ExchangePropertiesNames.GeneralMapiRichTextFormat
		);

		/// <summary>
		/// The lambdas reach the flag through c.General, so reading or writing it needs the
		/// element's General object to be non-null. The same holds for every nested path in this
		/// class, including the three-level paths under MailboxFeaturesSettings.
		/// </summary>
		private static readonly ExchangePropertiesMapping GeneralCustomAttributes = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.General.CustomAttributesEnabled),
			(c, b) => { c.General.CustomAttributesEnabled = b; },
			ExchangePropertiesNames.GeneralCustomAttributes
		);
		#endregion

		// Email addresses group.
		#region Property bindings.

		private static readonly ExchangePropertiesMapping EmailAddresses = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.EmailAddresses.EmailAddressesEnabled),
			(c, b) => { c.EmailAddresses.EmailAddressesEnabled = b; },
			ExchangePropertiesNames.EmailAddressesProperty
		);

		/// <summary>
		/// Pairs with the EmailAddresses mapping above; the two always sit together under the
		/// EmailAddressesNode group, and that group appears in all five trees. The group node is
		/// labelled with ExchangePropertiesNames.EmailAddressesNode while the first leaf uses
		/// ExchangePropertiesNames.EmailAddressesProperty, so the group label and the leaf name
		/// come from different constants.
		/// </summary>
		private static readonly ExchangePropertiesMapping EmailAddressesAutoUpdateBasedOnPolicy =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.EmailAddresses.AutoUpdateBasedOnPolicyEnabled),
			(c, b) => { c.EmailAddresses.AutoUpdateBasedOnPolicyEnabled = b; },
			ExchangePropertiesNames.EmailAddressesAutoUpdateBasedOnPolicy
		);
		#endregion

		#region Property bindings.

		// Delegation group.

		private static readonly ExchangePropertiesMapping DelegationSendAs = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.Delegation.SendAsEnabled),
			(c, b) => { c.Delegation.SendAsEnabled = b; },
			ExchangePropertiesNames.DelegationSendAs
		);

		/// <summary>
		/// SendAs and SendOnBehalfOf are the two delegation flags shared by the user mailbox trees
		/// and the group tree.
		/// </summary>
		private static readonly ExchangePropertiesMapping DelegationSendOnBehalfOf = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.Delegation.SendOnBehalfOfEnabled),
			(c, b) => { c.Delegation.SendOnBehalfOfEnabled = b; },
			ExchangePropertiesNames.DelegationSendOnBehalfOf
		);

		/// <summary>
		/// FullAccess is left out of GroupMailEnabled, whose Delegation node holds only SendAs and
		/// SendOnBehalfOf. All and the two user mailbox trees carry all three delegation flags.
		/// </summary>
		private static readonly ExchangePropertiesMapping DelegationFullAccess = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.Delegation.FullAccessEnabled),
			(c, b) => { c.Delegation.FullAccessEnabled = b; },
			ExchangePropertiesNames.DelegationFullAccess
		);
		#endregion

		#region Property bindings.
		// Mailbox Usage group.

		private static readonly ExchangePropertiesMapping MailboxUsageUsageInfo = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.MailboxUsage.UsageInfoEnabled),
			(c, b) => { c.MailboxUsage.UsageInfoEnabled = b; },
			ExchangePropertiesNames.MailboxUsageUsageInfo
		);

		/// <summary>
		/// UsageInfo and LastLogon belong only to All and SectionsUserMailboxEnabled. StorageQuotas
		/// and DeletedItemsRetention below are also in UserMailboxEnabled.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailboxUsageLastLogon = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.MailboxUsage.LastLogonEnabled),
			(c, b) => { c.MailboxUsage.LastLogonEnabled = b; },
			ExchangePropertiesNames.MailboxUsageLastLogon
		);

		/// <summary>
		/// The MailboxUsage node of UserMailboxEnabled starts with this mapping and holds just two
		/// of the four usage flags.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailboxUsageStorageQuotas = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.MailboxUsage.StorageQuotasEnabled),
			(c, b) => { c.MailboxUsage.StorageQuotasEnabled = b; },
			ExchangePropertiesNames.MailboxUsageStorageQuotas
		);

		private static readonly ExchangePropertiesMapping MailboxUsageDeletedItemsRetention = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.MailboxUsage.DeletedItemsRetentionEnabled),
			(c, b) => { c.MailboxUsage.DeletedItemsRetentionEnabled = b; },
			ExchangePropertiesNames.MailboxUsageDeletedItemsRetention
		);
		#endregion

		/// <summary>
		/// A single flag with no group: its BNode is placed straight under each tree's root rather
		/// than inside a named group. It is the only root-level leaf present in all five trees.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailTip = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.MailTip.Enabled),
			(c, b) => { c.MailTip.Enabled = b; },
			ExchangePropertiesNames.MailTip
		);

		#region Property bindings.

		// Delivery Management group.

		private static readonly ExchangePropertiesMapping DeliveryManagementAcceptMessagesFrom = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.DeliveryManagement.AcceptMessagesFromEnabled),
			(c, b) => { c.DeliveryManagement.AcceptMessagesFromEnabled = b; },
			ExchangePropertiesNames.DeliveryManagementAcceptMessagesFrom
		);

		/// <summary>
		/// The DeliveryManagement pair reads c.DeliveryManagement, a separate object from the
		/// MailFlowSettings.MessageDeliveryRestrictions flags with the same names further down.
		/// GroupMailEnabled uses this pair, while UserContactMailEnabled uses the MailFlowSettings
		/// pair instead.
		/// </summary>
		private static readonly ExchangePropertiesMapping DeliveryManagementRejectMessagesFrom = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.DeliveryManagement.RejectMessagesFromEnabled),
			(c, b) => { c.DeliveryManagement.RejectMessagesFromEnabled = b; },
			ExchangePropertiesNames.DeliveryManagementRejectMessagesFrom
		);
		#endregion

		#region Property bindings.
		// Message approval group.

		private static readonly ExchangePropertiesMapping MessageApprovalModerators = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.MessageApproval.ModeratorsEnabled),
			(c, b) => { c.MessageApproval.ModeratorsEnabled = b; },
			ExchangePropertiesNames.MessageApprovalModerators
		);

		/// <summary>
		/// Part of the MessageApproval group, which only All and GroupMailEnabled contain.
		/// </summary>
		private static readonly ExchangePropertiesMapping MessageApprovalDontRequireMsgApproval =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.MessageApproval.DontRequireMsgApprovalEnabled),
			(c, b) => { c.MessageApproval.DontRequireMsgApprovalEnabled = b; },
			ExchangePropertiesNames.MessageApprovalDontRequireMsgApproval
		);

		/// <summary>
		/// Last mapping of the MessageApproval group; that group is the final child of both the All
		/// and the GroupMailEnabled roots.
		/// </summary>
		private static readonly ExchangePropertiesMapping MessageApprovalNotifications =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.MessageApproval.NotificationsEnabled),
			(c, b) => { c.MessageApproval.NotificationsEnabled = b; },
			ExchangePropertiesNames.MessageApprovalNotifications
		);
		#endregion

		#region Property bindings.
		// Mail Flow Settings group.

		private static readonly ExchangePropertiesMapping MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled),
			(c, b) => { c.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled = b; },
			ExchangePropertiesNames.MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize
		);

		/// <summary>
		/// The root-level MailFlowSettings mappings read c.MailFlowSettings, whereas the
		/// Mbox-prefixed ones further down read c.MailboxFeaturesSettings.MailFlowSettings. The two
		/// sets are distinct flags even though the trees file them under the same group labels.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled),
			(c, b) => { c.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled = b; },
			ExchangePropertiesNames.MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize
		);

		/// <summary>
		/// The root-level delivery restriction flags appear in All, SectionsUserMailboxEnabled and
		/// UserContactMailEnabled. GroupMailEnabled keeps only the size restriction pair under its
		/// MailFlowSettings node.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled),
			(c, b) => { c.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = b; },
			ExchangePropertiesNames.MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom
		);

		/// <summary>
		/// The lambdas dereference MailFlowSettings and then MessageDeliveryRestrictions, so both
		/// nested objects have to be present on any element this mapping is applied to.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled),
			(c, b) => { c.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled = b; },
			ExchangePropertiesNames.MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom
		);
		#endregion

		/// <summary>
		/// A single flag placed as a root-level leaf in All and in the two user mailbox trees; the
		/// contact and group trees omit it.
		/// </summary>
		private static readonly ExchangePropertiesMapping CalendarSettings = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>) (c => c.CalendarSettings.Enabled),
			(c, b) => { c.CalendarSettings.Enabled = b; },
			ExchangePropertiesNames.CalendarSettings
		);

		#region Property bindings.
		// Automatic Replies.

		private static readonly ExchangePropertiesMapping AutomaticRepliesSettingsTimePeriod = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.AutomaticRepliesSettings.TimePeriodEnabled),
			(c, b) => { c.AutomaticRepliesSettings.TimePeriodEnabled = b; },
			ExchangePropertiesNames.AutomaticRepliesSettingsTimePeriod
		);

		/// <summary>
		/// The automatic replies flags form a group that only All and the two user mailbox trees
		/// contain, always in the order TimePeriod, InsideMyOrganisation, OutsideMyOrganisation.
		/// </summary>
		private static readonly ExchangePropertiesMapping AutomaticRepliesSettingsInsideMyOrganisation =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.AutomaticRepliesSettings.InsideMyOrganisationEnabled),
			(c, b) => { c.AutomaticRepliesSettings.InsideMyOrganisationEnabled = b; },
			ExchangePropertiesNames.AutomaticRepliesSettingsInsideMyOrganisation
		);

		private static readonly ExchangePropertiesMapping AutomaticRepliesSettingsOutsideMyOrganisation =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.AutomaticRepliesSettings.OutsideMyOrganisationEnabled),
			(c, b) => { c.AutomaticRepliesSettings.OutsideMyOrganisationEnabled = b; },
			ExchangePropertiesNames.AutomaticRepliesSettingsOutsideMyOrganisation
		);
		#endregion

		#region Property bindings.
		// Mailbox features.

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesManagedFolderPolicy =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Policies.ManagedFolderPolicyEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Policies.ManagedFolderPolicyEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesManagedFolderPolicy
		);

		/// <summary>
		/// The five Policies mappings appear in the same order in every tree that has a Policies
		/// node, and only All and the two user mailbox trees have one.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesSharingPolicy =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Policies.SharingPolicyEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Policies.SharingPolicyEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesSharingPolicy
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Policies.RoleAssignmentPolicyEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Policies.RoleAssignmentPolicyEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesRetentionPolicy =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Policies.RetentionPolicyEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Policies.RetentionPolicyEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesRetentionPolicy
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsPoliciesAddressBookPolicy =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Policies.AddressBookPolicyEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Policies.AddressBookPolicyEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsPoliciesAddressBookPolicy
		);
		#endregion

		#region Property bindings.
		// Features.

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesOutlookWebApp =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.OutlookWebAppEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.OutlookWebAppEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesOutlookWebApp
		);

		/// <summary>
		/// The twelve Features mappings are declared in a different order from the one used in the
		/// trees, where UnifiedMessaging comes first. Declaration order only has to keep these
		/// fields ahead of the trees; each tree sets its own child order through its BNode
		/// arguments.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesExchangeActiveSync =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.ExchangeActiveSyncEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.ExchangeActiveSyncEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesExchangeActiveSync
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesUnifiedMessaging =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.UnifiedMessagingEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.UnifiedMessagingEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesUnifiedMessaging
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesMapi =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.MapiEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.MapiEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesMapi
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesPop3 =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.Pop3Enabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.Pop3Enabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesPop3
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesImap =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.ImapEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.ImapEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesImap
		);

		/// <summary>
		/// Archiving is the last child of the Features node in every tree that contains it.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesArchiving =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.ArchivingEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.ArchivingEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesArchiving
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesOutlookMobileAccess =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.OutlookMobileAccessEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.OutlookMobileAccessEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesOutlookMobileAccess
		);
		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesUserInitiatedSynch =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.UserInitiatedSynchEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.UserInitiatedSynchEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesUserInitiatedSynch
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesUpToDateNotifications =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.UpToDateNotificationsEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.UpToDateNotificationsEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesUpToDateNotifications
		);

		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesRetentionHold =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.RetentionHoldEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.RetentionHoldEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesRetentionHold
		);

		/// <summary>
		/// Ends the Features block. All twelve flags in it live on
		/// MailboxFeaturesSettings.Features, so that one nested object must exist for any of them
		/// to be read or written.
		/// </summary>
		private static readonly ExchangePropertiesMapping MailboxFeaturesSettingsFeaturesLitigationHold =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.Features.LitigationHoldEnabled),
			(c, b) => { c.MailboxFeaturesSettings.Features.LitigationHoldEnabled = b; },
			ExchangePropertiesNames.MailboxFeaturesSettingsFeaturesLitigationHold
		);
		#endregion

		#region Property bindings
		// Mailbox features mail flow settings.

		private static readonly ExchangePropertiesMapping MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.MailFlowSettings.DeliveryOptions.ForwardingAddressEnabled),
			(c, b) => { c.MailboxFeaturesSettings.MailFlowSettings.DeliveryOptions.ForwardingAddressEnabled = b; },
			ExchangePropertiesNames.MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress
		);

		/// <summary>
		/// The Mbox-prefixed mappings all start from c.MailboxFeaturesSettings.MailFlowSettings and
		/// go one level further into DeliveryOptions or a restrictions object. Only All and the two
		/// user mailbox trees use them.
		/// </summary>
		private static readonly ExchangePropertiesMapping MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits =
		new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.MailFlowSettings.DeliveryOptions.RecipientsLimitsEnabled),
			(c, b) => { c.MailboxFeaturesSettings.MailFlowSettings.DeliveryOptions.RecipientsLimitsEnabled = b; },
			ExchangePropertiesNames.MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits
		);

		private static readonly ExchangePropertiesMapping
		MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled),
			(c, b) =>
			{
				// The block-bodied setter holds a single assignment and acts like the
				// expression-bodied setters above; the layout only accommodates the long member
				// path.
				c.MailboxFeaturesSettings.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled = b;
			},
			ExchangePropertiesNames.
				MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize
		);

		private static readonly ExchangePropertiesMapping
		MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled),
			(c, b) => { c.MailboxFeaturesSettings.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled = b; },
			ExchangePropertiesNames.
				MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize
		);

		private static readonly ExchangePropertiesMapping
		MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled),
			(c, b) =>
			{
				c.MailboxFeaturesSettings.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = b;
			},
			ExchangePropertiesNames.
				MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom
		);

		/// <summary>
		/// The field and the names constant end in RejectMessages, while the lambdas use
		/// RejectMessagesFromEnabled. The tree nodes below refer to this field by its own name.
		/// </summary>
		private static readonly ExchangePropertiesMapping
		MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages = new ExchangePropertiesMapping(
			(Expression<Func<ExchangePropertiesElement, bool>>)
			(c => c.MailboxFeaturesSettings.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled),
			(c, b) =>
			{
				c.MailboxFeaturesSettings.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled = b;
			},
			ExchangePropertiesNames.
				MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages
		);

		#endregion

		/// <summary>
		/// Root of the complete catalogue: it references each of the 57 mapping fields above
		/// exactly once. Its eleven children are nine named groups plus the CalendarSettings and
		/// MailTip leaves. A BNode is built either from a label plus child nodes or from one
		/// mapping. The labels MailFlowSettings, MessageSizeRestrictions and
		/// MessageDeliveryRestrictions each appear on two branches, one at root level and one under
		/// MailboxFeatures, holding different mappings, so a label alone does not identify a
		/// branch.
		/// </summary>
		private static readonly BNode all = new BNode(string.Empty,
			// General group.
			new BNode(ExchangePropertiesNames.General,
				new BNode(GeneralAlias),
				new BNode(GeneralSimpleDisplayName),
				new BNode(GeneralExpansionServer),
				new BNode(GeneralMapiRichTextFormat),
				new BNode(GeneralHideFromExAddressList),
				new BNode(GeneralSendOofMsgToOriginator),
				new BNode(GeneralSendDeliveryReports),
				new BNode(GeneralMailboxDatabase),
				new BNode(GeneralAdministrativeGroup),
				new BNode(GeneralArchiveDatabase),
				new BNode(GeneralCustomAttributes)),
			// Mailbox Usage group.
			new BNode(ExchangePropertiesNames.MailboxUsage,
				new BNode(MailboxUsageUsageInfo),
				new BNode(MailboxUsageLastLogon),
				new BNode(MailboxUsageStorageQuotas),
				new BNode(MailboxUsageDeletedItemsRetention)),
			// Email Addresses group.
			new BNode(ExchangePropertiesNames.EmailAddressesNode,
				new BNode(EmailAddresses),
				new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
			// Mail Flow Settings group.
			new BNode(ExchangePropertiesNames.MailFlowSettings,
				// Message Size Restrictions group.
				new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
					new BNode(MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
					new BNode(MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
				// Message Delivery Restrictions group.
				new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
					new BNode(MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
					new BNode(MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom))),
			// Mailbox Features group.
			new BNode(ExchangePropertiesNames.MailboxFeatures,
				// Policies group.
				new BNode(ExchangePropertiesNames.Policy,
					new BNode(MailboxFeaturesSettingsPoliciesManagedFolderPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesSharingPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesRetentionPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesAddressBookPolicy)),
				// Features group.
				new BNode(ExchangePropertiesNames.Features,
					new BNode(MailboxFeaturesSettingsFeaturesUnifiedMessaging),
					new BNode(MailboxFeaturesSettingsFeaturesExchangeActiveSync),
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
				// Mail Flow Settings group.
				new BNode(ExchangePropertiesNames.MailFlowSettings,
					// Delivery Options group.
					new BNode(ExchangePropertiesNames.DeliveryOptions,
						new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress),
						new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits)),
					// Message size restrictions group.
					new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
						new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
						new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
					// Message delivery restrictions group
					new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
						new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
						new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages)))),
			new BNode(CalendarSettings),
			new BNode(MailTip),
			// Delegation group.
			new BNode(ExchangePropertiesNames.Delegation,
				new BNode(DelegationSendAs),
				new BNode(DelegationSendOnBehalfOf),
				new BNode(DelegationFullAccess)),
			// Automatic Replies group.
			new BNode(ExchangePropertiesNames.AutomaticReplies,
				new BNode(AutomaticRepliesSettingsTimePeriod),
				new BNode(AutomaticRepliesSettingsInsideMyOrganisation),
				new BNode(AutomaticRepliesSettingsOutsideMyOrganisation)),
			// Delivery Management group.
			new BNode(ExchangePropertiesNames.DeliveryManagement,
				new BNode(DeliveryManagementAcceptMessagesFrom),
				new BNode(DeliveryManagementRejectMessagesFrom)),
			// Message Approval group.
			new BNode(ExchangePropertiesNames.MessageApproval,
				new BNode(MessageApprovalModerators),
				new BNode(MessageApprovalDontRequireMsgApproval),
				new BNode(MessageApprovalNotifications)));

		/// <summary>
		/// Subset with 39 mappings. Compared with All, it drops seven General flags (keeping Alias,
		/// SimpleDisplayName, HideFromExAddressList and CustomAttributes), UsageInfo and LastLogon,
		/// the whole root-level MailFlowSettings group of four, DeliveryManagement with two and
		/// MessageApproval with three. The count is 57 - 7 - 2 - 4 - 2 - 3 = 39.
		/// </summary>
		private static readonly BNode userMailboxEnabled = new BNode(string.Empty,
			// General group.
			new BNode(ExchangePropertiesNames.General,
				new BNode(GeneralAlias),
				new BNode(GeneralSimpleDisplayName),
				new BNode(GeneralHideFromExAddressList),
				new BNode(GeneralCustomAttributes)),
			// Mailbox Usage group.
			new BNode(ExchangePropertiesNames.MailboxUsage,
				new BNode(MailboxUsageStorageQuotas),
				new BNode(MailboxUsageDeletedItemsRetention)),
			// Email Addresses group.
			new BNode(ExchangePropertiesNames.EmailAddressesNode,
				new BNode(EmailAddresses),
				new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
			// Mailbox Features group.
			new BNode(ExchangePropertiesNames.MailboxFeatures,
				// Policies group.
				new BNode(ExchangePropertiesNames.Policy,
					new BNode(MailboxFeaturesSettingsPoliciesManagedFolderPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesSharingPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesRetentionPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesAddressBookPolicy)),
				// Features group.
				new BNode(ExchangePropertiesNames.Features,
					new BNode(MailboxFeaturesSettingsFeaturesUnifiedMessaging),
					new BNode(MailboxFeaturesSettingsFeaturesExchangeActiveSync),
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
				// Mail Flow Settings group.
				new BNode(ExchangePropertiesNames.MailFlowSettings,
					// Delivery Options group.
					new BNode(ExchangePropertiesNames.DeliveryOptions,
						new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress),
						new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits)),
					// Message size restrictions group.
					new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
						new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
						new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
					// Message delivery restrictions group
					new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
						new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
						new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages)))),
			new BNode(CalendarSettings),
			new BNode(MailTip),
			// Delegation group.
			new BNode(ExchangePropertiesNames.Delegation,
				new BNode(DelegationSendAs),
				new BNode(DelegationSendOnBehalfOf),
				new BNode(DelegationFullAccess)),
			// Automatic Replies group.
			new BNode(ExchangePropertiesNames.AutomaticReplies,
				new BNode(AutomaticRepliesSettingsTimePeriod),
				new BNode(AutomaticRepliesSettingsInsideMyOrganisation),
				new BNode(AutomaticRepliesSettingsOutsideMyOrganisation)));

		/// <summary>
		/// 49 mappings: the shape of UserMailboxEnabled plus the MapiRichTextFormat,
		/// MailboxDatabase, AdministrativeGroup and ArchiveDatabase General flags, UsageInfo and
		/// LastLogon, and the root-level MailFlowSettings group of four, so 39 + 4 + 2 + 4 = 49.
		/// Against All it lacks only ExpansionServer, SendOofMsgToOriginator, SendDeliveryReports
		/// and the DeliveryManagement and MessageApproval groups. Here MailFlowSettings comes
		/// before EmailAddressesNode, the reverse of their order in All.
		/// </summary>
		private static readonly BNode sectionsUserMailboxEnabled = new BNode(string.Empty,
			// General group.
			new BNode(ExchangePropertiesNames.General,
				new BNode(GeneralAlias),
				new BNode(GeneralSimpleDisplayName),
				new BNode(GeneralMapiRichTextFormat),
				new BNode(GeneralHideFromExAddressList),
				new BNode(GeneralMailboxDatabase),
				new BNode(GeneralAdministrativeGroup),
				new BNode(GeneralArchiveDatabase),
				new BNode(GeneralCustomAttributes)),
			// Mailbox Usage group.
			new BNode(ExchangePropertiesNames.MailboxUsage,
				new BNode(MailboxUsageUsageInfo),
				new BNode(MailboxUsageLastLogon),
				new BNode(MailboxUsageStorageQuotas),
				new BNode(MailboxUsageDeletedItemsRetention)),
			// Mail Flow Settings group.
			new BNode(ExchangePropertiesNames.MailFlowSettings,
				// Message Size Restrictions group.
				new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
					new BNode(MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
					new BNode(MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
				// Message Delivery Restrictions group.
				new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
					new BNode(MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
					new BNode(MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom))),
			// Email Addresses group.
			new BNode(ExchangePropertiesNames.EmailAddressesNode,
				new BNode(EmailAddresses),
				new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
			// Mailbox Features group.
			new BNode(ExchangePropertiesNames.MailboxFeatures,
				// Policies group.
				new BNode(ExchangePropertiesNames.Policy,
					new BNode(MailboxFeaturesSettingsPoliciesManagedFolderPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesSharingPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesRoleAssignmentPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesRetentionPolicy),
					new BNode(MailboxFeaturesSettingsPoliciesAddressBookPolicy)),
				// Features group.
				new BNode(ExchangePropertiesNames.Features,
					new BNode(MailboxFeaturesSettingsFeaturesUnifiedMessaging),
					new BNode(MailboxFeaturesSettingsFeaturesExchangeActiveSync),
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
				// Mail Flow Settings group.
				new BNode(ExchangePropertiesNames.MailFlowSettings,
					// Delivery Options group.
					new BNode(ExchangePropertiesNames.DeliveryOptions,
						new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsForwardingAddress),
						new BNode(MboxFeaturesMailFlowSettingsDeliveryOptionsRecipientsLimits)),
					// Message size restrictions group.
					new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
						new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
						new BNode(MboxFeaturesMailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
					// Message delivery restrictions group
					new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
						new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
						new BNode(MboxFeaturesMailFlowSettingsMessageDeliveryRestrictionsRejectMessages)))),
			new BNode(CalendarSettings),
			new BNode(MailTip),
			// Delegation group.
			new BNode(ExchangePropertiesNames.Delegation,
				new BNode(DelegationSendAs),
				new BNode(DelegationSendOnBehalfOf),
				new BNode(DelegationFullAccess)),
			// Automatic Replies group.
			new BNode(ExchangePropertiesNames.AutomaticReplies,
				new BNode(AutomaticRepliesSettingsTimePeriod),
				new BNode(AutomaticRepliesSettingsInsideMyOrganisation),
				new BNode(AutomaticRepliesSettingsOutsideMyOrganisation)));

		/// <summary>
		/// Smallest tree, with 11 mappings: four General flags (Alias, MapiRichTextFormat,
		/// HideFromExAddressList, CustomAttributes), the two email address flags, all four
		/// root-level mail flow flags and MailTip. It has no mailbox features, usage, delegation,
		/// calendar or automatic replies entries.
		/// </summary>
		private static readonly BNode userContactMailEnabled = new BNode(string.Empty,
			// General group.
			new BNode(ExchangePropertiesNames.General,
				new BNode(GeneralAlias),
				new BNode(GeneralMapiRichTextFormat),
				new BNode(GeneralHideFromExAddressList),
				new BNode(GeneralCustomAttributes)),
			// Email Addresses group.
			new BNode(ExchangePropertiesNames.EmailAddressesNode,
				new BNode(EmailAddresses),
				new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
			// Mail Flow Settings group.
			new BNode(ExchangePropertiesNames.MailFlowSettings,
				// Message Size Restrictions group.
				new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
					new BNode(MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
					new BNode(MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize)),
				// Message Delivery Restrictions group.
				new BNode(ExchangePropertiesNames.MessageDeliveryRestrictions,
					new BNode(MailFlowSettingsMessageDeliveryRestrictionsAcceptMessagesFrom),
					new BNode(MailFlowSettingsMessageDeliveryRestrictionsRejectMessagesFrom))),
			new BNode(MailTip));

		/// <summary>
		/// 19 mappings: seven General flags, including the three that only this tree and All carry,
		/// then the email address pair, only the size restriction half of MailFlowSettings, MailTip
		/// and two delegation flags. It also holds the DeliveryManagement and MessageApproval
		/// groups, which no other tree except All contains.
		/// </summary>
		private static readonly BNode groupMailEnabled = new BNode(string.Empty,
			// General group.
			new BNode(ExchangePropertiesNames.General,
				new BNode(GeneralAlias),
				new BNode(GeneralSimpleDisplayName),
				new BNode(GeneralExpansionServer),
				new BNode(GeneralHideFromExAddressList),
				new BNode(GeneralSendOofMsgToOriginator),
				new BNode(GeneralSendDeliveryReports),
				new BNode(GeneralCustomAttributes)),
			// Email Addresses group.
			new BNode(ExchangePropertiesNames.EmailAddressesNode,
				new BNode(EmailAddresses),
				new BNode(EmailAddressesAutoUpdateBasedOnPolicy)),
			// Mail Flow Settings group.
			new BNode(ExchangePropertiesNames.MailFlowSettings,
				// Message Size Restrictions group.
				new BNode(ExchangePropertiesNames.MessageSizeRestrictions,
					new BNode(MailFlowSettingsMessageSizeRestrictionsMaxSendingMessageSize),
					new BNode(MailFlowSettingsMessageSizeRestrictionsMaxReceivingMessageSize))),
			new BNode(MailTip),
			// Delegation group.
			new BNode(ExchangePropertiesNames.Delegation,
				new BNode(DelegationSendAs),
				new BNode(DelegationSendOnBehalfOf)),
			// Delivery Management group.
			new BNode(ExchangePropertiesNames.DeliveryManagement,
				new BNode(DeliveryManagementAcceptMessagesFrom),
				new BNode(DeliveryManagementRejectMessagesFrom)),
			// Message Approval group.
			new BNode(ExchangePropertiesNames.MessageApproval,
				new BNode(MessageApprovalModerators),
				new BNode(MessageApprovalDontRequireMsgApproval),
				new BNode(MessageApprovalNotifications)));

		#region Public methods

		/// <summary>
		/// Returns the same tree object on every call. IsEqual and Copy both use it as their scope,
		/// so adding or removing a node in the all tree changes what they compare and copy.
		/// </summary>
		public static BNode All
		{
			get
			{
				return all;
			}
		}

		/// <summary>
		/// Each of these accessors hands out the shared static tree rather than building a new one;
		/// the 39-flag user mailbox scope is returned here.
		/// </summary>
		public static BNode UserMailboxEnabled
		{
			get
			{
				return userMailboxEnabled;
			}
		}

		/// <summary>
		/// The 49-flag mailbox scope; pass it to the three-argument IsEqual to compare only those
		/// flags.
		/// </summary>
		public static BNode SectionsUserMailboxEnabled
		{
			get
			{
				return sectionsUserMailboxEnabled;
			}
		}

		/// <summary>
		/// The 11-flag scope, usable as the first argument of the three-argument IsEqual.
		/// </summary>
		public static BNode UserContactMailEnabled
		{
			get
			{
				return userContactMailEnabled;
			}
		}

		/// <summary>
		/// The 19-flag scope; flags outside it, such as any MailboxFeaturesSettings entry, are not
		/// part of this tree.
		/// </summary>
		public static BNode GroupMailEnabled
		{
			get
			{
				return groupMailEnabled;
			}
		}

		/// <summary>
		/// Compares the two elements across the whole All scope by delegating to the three-argument
		/// overload. The if/return pair gives the same result as returning that call directly.
		/// </summary>
		public static bool IsEqual(ExchangePropertiesElement first, ExchangePropertiesElement second)
		{
			if (IsEqual(All, first, second))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns true when every mapping yielded by BNode.EnumerateProps(scope) reads the same
		/// value from both elements, and returns false as soon as one differs, without checking the
		/// rest. A scope that yields no mappings gives true. Example: two elements differing only
		/// in MailboxFeaturesSettings.Features.Pop3Enabled give false with All as the scope. They
		/// give true with GroupMailEnabled, whose tree has no Pop3 node, provided EnumerateProps
		/// yields the mappings held in the given tree.
		/// </summary>
		public static bool IsEqual(BNode scope, ExchangePropertiesElement first, ExchangePropertiesElement second)
		{
			foreach (var propsMapping in BNode.EnumerateProps(scope))
			{
				// Each side is read through the mapping's getter, so both elements need the nested
				// objects on that mapping's path.
				if (propsMapping.Get(first) != propsMapping.Get(second))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Overwrites dst's flags with src's for every mapping enumerated from All, whatever kind
		/// of object the elements describe. This class offers no scoped overload, so a partial copy
		/// needs a loop like this one over a smaller tree. Only values reachable through the
		/// mappings move, any other state on dst is left as it was, and dst must already hold the
		/// nested objects the setters write into.
		/// </summary>
		public static void Copy(ExchangePropertiesElement src, ExchangePropertiesElement dst)
		{
			foreach (var propsMapping in BNode.EnumerateProps(All))
			{
				// Reads the value from src before writing it to dst, one mapping at a time. When
				// src and dst are the same object, each flag is written back with the value it
				// already had.
				propsMapping.Set(dst, propsMapping.Get(src));
			}
		}
		#endregion

	}
}
