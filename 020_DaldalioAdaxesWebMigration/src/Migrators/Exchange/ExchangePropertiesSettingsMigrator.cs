/*
 * Copies the on/off switches of a legacy Exchange properties page configuration onto a web UI
 * settings object, and offers a second entry point that fills the same object with default values
 * instead. MigrateCore takes the legacy element and walks its sections one by one: general, e-mail
 * addresses, mailbox usage, mail tip, delegation, delivery restrictions, message approval, mail
 * flow, calendar, automatic replies and mailbox features. For each section that is present, it
 * assigns the section's flags to the matching sub-object of the target held in the single readonly
 * field. SetDefaultsCore writes true into the same target sub-objects in the same order, without
 * reading any source. Every write to the target sits inside SectionMark scopes named after the
 * section and property being written, nested the same way as the target's structure. Two switches,
 * ModerationSwitchEnabled and AutomaticRepliesSwitchEnabled, have no source flag of their own and
 * are computed from other flags.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange;
using System;

namespace Daldalio.Adaxes.Web.Migration.Migrators.Exchange
{
    /// <summary>
    ///  Maps value from Exchange properties settings element.
    /// </summary>
    internal class ExchangePropertiesSettingsMigrator : MigratorBase
    {
        /// <summary>
        /// The settings object that both MigrateCore and SetDefaultsCore write into; being
        /// readonly, it is fixed at construction, so one migrator instance always targets the same
        /// object. Its sub-objects (General, EmailAddresses, MailFlow, MailboxFeatures and the
        /// rest) are dereferenced without any null checks, so they must already exist whenever
        /// either method runs.
        /// </summary>
        private readonly IAdmWebUIExchangePropertiesSettings target;

        /// <summary>
        ///  Constructor. Requires an instance of IAdmWebUIExchangePropertiesSettings interface as the target object.
        /// </summary>
        public ExchangePropertiesSettingsMigrator(IAdmWebUIExchangePropertiesSettings target)
        {
            // Rejects a null target immediately, so the failure shows up at construction rather
            // than as a NullReferenceException on the first property write in MigrateCore or
            // SetDefaultsCore.
            if (target == null)
            {
                // The exception carries the parameter name "target" so the caller can see which
                // argument was missing.
                throw new ArgumentNullException("target");
            }

            this.target = target;
        }

        /// <summary>
        /// Maps properties from the source object to the target one.
        /// </summary>
        /// <param name="source">Source object to map properties from (e.g., element)</param>
        protected override void MigrateCore(object source)
        {
            // The cast throws InvalidCastException when the caller passes any other element type.
            // A null source passes the cast, because casting null to a reference type is allowed,
            // and then fails with NullReferenceException at the first section check, since
            // pageSettings itself is never tested.
            ExchangePropertiesElement pageSettings = (ExchangePropertiesElement)source;

            // Each section below follows the same pattern: the section mark is opened first and
            // the source sub-element is tested for null inside it. A missing section therefore
            // still opens and disposes its mark, but leaves the corresponding target values
            // exactly as they were before the call. A missing section does not stop the later
            // sections from being processed.
            using (new SectionMark("General"))
            {
                // When General is null, none of its eleven target flags are touched, not even the
                // ones that would otherwise be copied as false.
                if (null != pageSettings.General)
                {
                    // Each property gets its own inner mark. The using statement disposes that
                    // mark even if the property setter throws, so the inner scope always ends
                    // before the next property's scope begins.
                    using (new SectionMark("AliasEnabled"))
                    {
                        // Flags in this section are copied one to one: the value read from
                        // pageSettings.General is assigned unchanged to the same-named property of
                        // target.General.
                        target.General.AliasEnabled = pageSettings.General.AliasEnabled;
                    }
                    using (new SectionMark("SimpleDisplayNameEnabled"))
                    {
                        target.General.SimpleDisplayNameEnabled = pageSettings.General.SimpleDisplayNameEnabled;
                    }
                    using (new SectionMark("HideFromExAddressListEnabled"))
                    {
                        target.General.HideFromExAddressListEnabled = pageSettings.General.HideFromExAddressListEnabled;
                    }
                    using (new SectionMark("MailboxDatabaseEnabled"))
                    {
                        target.General.MailboxDatabaseEnabled = pageSettings.General.MailboxDatabaseEnabled;
                    }
                    using (new SectionMark("AdministrativeGroupEnabled"))
                    {
                        target.General.AdministrativeGroupEnabled = pageSettings.General.AdministrativeGroupEnabled;
                    }
                    using (new SectionMark("ExpansionServerEnabled"))
                    {
                        target.General.ExpansionServerEnabled = pageSettings.General.ExpansionServerEnabled;
                    }
                    using (new SectionMark("SendOofMsgToOriginatorEnabled"))
                    {
                        target.General.SendOofMsgToOriginatorEnabled = pageSettings.General.SendOofMsgToOriginatorEnabled;
                    }
                    using (new SectionMark("SendDeliveryReportsEnabled"))
                    {
                        target.General.SendDeliveryReportsEnabled = pageSettings.General.SendDeliveryReportsEnabled;
                    }
                    using (new SectionMark("MapiRichTextFormatEnabled"))
                    {
                        target.General.MapiRichTextFormatEnabled = pageSettings.General.MapiRichTextFormatEnabled;
                    }
                    using (new SectionMark("ArchiveDatabaseEnabled"))
                    {
                        // The source property is named ArchiveDatabase, without the Enabled
                        // suffix, while the mark and the target property use
                        // ArchiveDatabaseEnabled. The value is still assigned as it stands, with
                        // no conversion or combination.
                        target.General.ArchiveDatabaseEnabled = pageSettings.General.ArchiveDatabase;
                    }
                    using (new SectionMark("CustomAttributesEnabled"))
                    {
                        target.General.CustomAttributesEnabled = pageSettings.General.CustomAttributesEnabled;
                    }
                }
            }

            // Only the two e-mail address flags are carried over from this element; nothing else
            // in EmailAddresses is read here.
            using (new SectionMark("EmailAddresses"))
            {
                if (null != pageSettings.EmailAddresses)
                {
                    using (new SectionMark("EmailAddressesEnabled"))
                    {
                        // Straight copy of the source flag into target.EmailAddresses, under an
                        // inner mark named after the target property.
                        target.EmailAddresses.EmailAddressesEnabled = pageSettings.EmailAddresses.EmailAddressesEnabled;
                    }
                    using (new SectionMark("AutoUpdateBasedOnPolicyEnabled"))
                    {
                        target.EmailAddresses.AutoUpdateBasedOnPolicyEnabled = pageSettings.EmailAddresses.AutoUpdateBasedOnPolicyEnabled;
                    }
                }
            }

            // Four mailbox usage flags follow the same copy pattern. They are written only when
            // the source MailboxUsage element exists; otherwise the target keeps its previous
            // values.
            using (new SectionMark("MailboxUsage"))
            {
                if (null != pageSettings.MailboxUsage)
                {
                    using (new SectionMark("UsageInfoEnabled"))
                    {
                        // The inner mark names here match both the source and target property
                        // names, so the mark path reads MailboxUsage then the flag name.
                        target.MailboxUsage.UsageInfoEnabled = pageSettings.MailboxUsage.UsageInfoEnabled;
                    }
                    using (new SectionMark("LastLogonEnabled"))
                    {
                        target.MailboxUsage.LastLogonEnabled = pageSettings.MailboxUsage.LastLogonEnabled;
                    }
                    using (new SectionMark("StorageQuotasEnabled"))
                    {
                        target.MailboxUsage.StorageQuotasEnabled = pageSettings.MailboxUsage.StorageQuotasEnabled;
                    }
                    using (new SectionMark("DeletedItemsRetentionEnabled"))
                    {
                        target.MailboxUsage.DeletedItemsRetentionEnabled = pageSettings.MailboxUsage.DeletedItemsRetentionEnabled;
                    }
                }
            }

            // A one-flag section: the outer mark is named after the flag itself and no inner mark
            // is opened. CalendarEnabled further down has the same shape.
            using (new SectionMark("MailTipEnabled"))
            {
                if (null != pageSettings.MailTip)
                {
                    // The source element is MailTip and the target property is MailTip.Enabled;
                    // the single value is copied unchanged.
                    target.MailTip.Enabled = pageSettings.MailTip.Enabled;
                }
            }

            // Three delegation flags are copied one to one when the source Delegation element
            // exists.
            using (new SectionMark("Delegation"))
            {
                if (null != pageSettings.Delegation)
                {
                    using (new SectionMark("SendAsEnabled"))
                    {
                        // The inner mark and the target property share the source property name,
                        // so this is a plain copy.
                        target.Delegation.SendAsEnabled = pageSettings.Delegation.SendAsEnabled;
                    }
                    using (new SectionMark("SendOnBehalfOfEnabled"))
                    {
                        target.Delegation.SendOnBehalfOfEnabled = pageSettings.Delegation.SendOnBehalfOfEnabled;
                    }
                    using (new SectionMark("FullAccessEnabled"))
                    {
                        target.Delegation.FullAccessEnabled = pageSettings.Delegation.FullAccessEnabled;
                    }
                }
            }

            // The source section is DeliveryManagement, but it is written to the target's
            // top-level MessageDeliveryRestrictions. This target object is separate from
            // MailFlow.MessageDeliveryRestrictions, which is filled from the mail flow section
            // below, so the two can end up holding different values.
            using (new SectionMark("MessageDeliveryRestrictions"))
            {
                if (null != pageSettings.DeliveryManagement)
                {
                    using (new SectionMark("AcceptMessagesFromEnabled"))
                    {
                        // Accept and reject flags are copied independently; neither one influences
                        // the other.
                        target.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = pageSettings.DeliveryManagement.AcceptMessagesFromEnabled;
                    }
                    using (new SectionMark("RejectMessagesFromEnabled"))
                    {
                        target.MessageDeliveryRestrictions.RejectMessagesFromEnabled = pageSettings.DeliveryManagement.RejectMessagesFromEnabled;
                    }
                }
            }

            using (new SectionMark("MessageApproval"))
            {
                // In this section the order is switch first, then the three individual flags. All
                // four values are derived from the same three source flags.
                if (null != pageSettings.MessageApproval)
                {
                    using (new SectionMark("ModerationSwitchEnabled"))
                    {
                        // The moderation switch has no source flag of its own: it becomes true
                        // when at least one of the three approval flags is on. For example,
                        // ModeratorsEnabled false, DontRequireMsgApprovalEnabled false and
                        // NotificationsEnabled true gives true; only all three false gives false.
                        target.MessageApproval.ModerationSwitchEnabled = pageSettings.MessageApproval.ModeratorsEnabled
                            || pageSettings.MessageApproval.DontRequireMsgApprovalEnabled
                            || pageSettings.MessageApproval.NotificationsEnabled;
                    }
                    using (new SectionMark("ModeratorsEnabled"))
                    {
                        // After the switch is computed, each approval flag is also copied
                        // individually, so the target holds both the combined switch and the three
                        // detail flags.
                        target.MessageApproval.ModeratorsEnabled = pageSettings.MessageApproval.ModeratorsEnabled;
                    }
                    using (new SectionMark("DoNotRequireMsgApprovalEnabled"))
                    {
                        // The source spells the property DontRequireMsgApprovalEnabled, while the
                        // target and the mark spell it DoNotRequireMsgApprovalEnabled; the value
                        // is copied unchanged.
                        target.MessageApproval.DoNotRequireMsgApprovalEnabled = pageSettings.MessageApproval.DontRequireMsgApprovalEnabled;
                    }
                    using (new SectionMark("NotificationsEnabled"))
                    {
                        target.MessageApproval.NotificationsEnabled = pageSettings.MessageApproval.NotificationsEnabled;
                    }
                }
            }
            
            using (new SectionMark("MailFlow"))
            {
                // The mail flow element is read into a local once, so the null test and the nested
                // reads use the same reference. This local lives only inside the MailFlow using
                // block.
                ExchangePropertyMailFlowSettingsElement mailFlow = pageSettings.MailFlowSettings;
                // The three sub-elements DeliveryOptions, MessageSizeRestrictions and
                // MessageDeliveryRestrictions are each null-checked on their own. Any of them can
                // be absent while the others are still copied.
                if (null != mailFlow)
                {
                    using (new SectionMark("DeliveryOptions"))
                    {
                        // Delivery options carry two flags, forwarding address and recipient
                        // limits, written under target.MailFlow.DeliveryOptions.
                        ExchangePropertyDeliveryOptionsElement delivery = mailFlow.DeliveryOptions;
                        if (null != delivery)
                        {
                            using (new SectionMark("ForwardingAddressEnabled"))
                            {
                                // The target path here is three levels deep, so target.MailFlow
                                // and target.MailFlow.DeliveryOptions must both be non-null.
                                target.MailFlow.DeliveryOptions.ForwardingAddressEnabled = delivery.ForwardingAddressEnabled;
                            }
                            using (new SectionMark("RecipientsLimitsEnabled"))
                            {
                                target.MailFlow.DeliveryOptions.RecipientsLimitsEnabled = delivery.RecipientsLimitsEnabled;
                            }
                        }
                    }
                    using (new SectionMark("MessageSizeRestrictions"))
                    {
                        // Message size restrictions carry separate receive and send limits flags,
                        // copied one to one.
                        ExchangePropertyMessageSizeRestrictionsElement messageSize = mailFlow.MessageSizeRestrictions;
                        if (null != messageSize)
                        {
                            using (new SectionMark("MaxReceivingMessageSizeEnabled"))
                            {
                                target.MailFlow.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled = messageSize.MaxReceivingMessageSizeEnabled;
                            }
                            using (new SectionMark("MaxSendingMessageSizeEnabled"))
                            {
                                target.MailFlow.MessageSizeRestrictions.MaxSendingMessageSizeEnabled = messageSize.MaxSendingMessageSizeEnabled;
                            }
                        }
                    }
                    using (new SectionMark("MessageDeliveryRestrictions"))
                    {
                        // These accept and reject flags go under target.MailFlow, independent of
                        // the top-level MessageDeliveryRestrictions copied earlier from
                        // DeliveryManagement. The mark name repeats the top-level one but sits
                        // under the MailFlow mark.
                        ExchangePropertyDeliveryManagementElement messageDelivery = mailFlow.MessageDeliveryRestrictions;
                        if (null != messageDelivery)
                        {
                            using (new SectionMark("AcceptMessagesFromEnabled"))
                            {
                                target.MailFlow.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = messageDelivery.AcceptMessagesFromEnabled;
                            }
                            using (new SectionMark("RejectMessagesFromEnabled"))
                            {
                                target.MailFlow.MessageDeliveryRestrictions.RejectMessagesFromEnabled = messageDelivery.RejectMessagesFromEnabled;
                            }
                        }
                    }
                }
            }

            // Like MailTip, the source CalendarSettings element contributes a single Enabled flag,
            // which lands on target.Calendar.Enabled.
            using (new SectionMark("CalendarEnabled"))
            {
                if (null != pageSettings.CalendarSettings)
                {
                    target.Calendar.Enabled = pageSettings.CalendarSettings.Enabled;
                }
            }

            // The automatic replies section mirrors message approval: one derived switch followed
            // by three copied detail flags.
            using (new SectionMark("AutomaticReplies"))
            {
                if (null != pageSettings.AutomaticRepliesSettings)
                {
                    using (new SectionMark("AutomaticRepliesSwitchEnabled"))
                    {
                        // The switch is true when any of the three reply flags is on. For example,
                        // TimePeriodEnabled true with both organisation flags false gives true;
                        // all three false gives false.
                        target.AutomaticReplies.AutomaticRepliesSwitchEnabled = pageSettings.AutomaticRepliesSettings.TimePeriodEnabled ||
                            pageSettings.AutomaticRepliesSettings.InsideMyOrganisationEnabled || pageSettings.AutomaticRepliesSettings.OutsideMyOrganisationEnabled;
                    }
                    using (new SectionMark("TimePeriodEnabled"))
                    {
                        target.AutomaticReplies.TimePeriodEnabled = pageSettings.AutomaticRepliesSettings.TimePeriodEnabled;
                    }
                    // The source spells the property InsideMyOrganisationEnabled, while the target
                    // and the mark use InsideMyOrganizationEnabled. The same holds for the Outside
                    // pair below.
                    using (new SectionMark("InsideMyOrganizationEnabled"))
                    {
                        target.AutomaticReplies.InsideMyOrganizationEnabled = pageSettings.AutomaticRepliesSettings.InsideMyOrganisationEnabled;
                    }
                    using (new SectionMark("OutsideMyOrganizationEnabled"))
                    {
                        target.AutomaticReplies.OutsideMyOrganizationEnabled = pageSettings.AutomaticRepliesSettings.OutsideMyOrganisationEnabled;
                    }
                }
            }
            
            using (new SectionMark("MailboxFeatures"))
            {
                // The mailbox features element groups three independent sub-sections: Policies,
                // Features and its own MailFlowSettings. Each is read into a local and
                // null-checked separately.
                ExchangePropertyMailboxFeaturesSettingsElement mailboxFeatures = pageSettings.MailboxFeaturesSettings;
                if (null != mailboxFeatures)
                {
                    using (new SectionMark("Policies"))
                    {
                        // Five policy flags are copied one to one into
                        // target.MailboxFeatures.Policies when the source Policies element exists.
                        ExchangePropertyPoliciesSettingsElement policies = mailboxFeatures.Policies;
                        if (null != policies)
                        {
                            using (new SectionMark("ManagedFolderPolicyEnabled"))
                            {
                                // The target path is three levels deep, so target.MailboxFeatures
                                // and its Policies object must exist.
                                target.MailboxFeatures.Policies.ManagedFolderPolicyEnabled = policies.ManagedFolderPolicyEnabled;
                            }
                            using (new SectionMark("SharingPolicyEnabled"))
                            {
                                target.MailboxFeatures.Policies.SharingPolicyEnabled = policies.SharingPolicyEnabled;
                            }
                            using (new SectionMark("RoleAssignmentPolicyEnabled"))
                            {
                                target.MailboxFeatures.Policies.RoleAssignmentPolicyEnabled = policies.RoleAssignmentPolicyEnabled;
                            }
                            using (new SectionMark("RetentionPolicyEnabled"))
                            {
                                target.MailboxFeatures.Policies.RetentionPolicyEnabled = policies.RetentionPolicyEnabled;
                            }
                            using (new SectionMark("AddressBookPolicyEnabled"))
                            {
                                target.MailboxFeatures.Policies.AddressBookPolicyEnabled = policies.AddressBookPolicyEnabled;
                            }
                        }
                    }
                    using (new SectionMark("Features"))
                    {
                        // The Features sub-section is the largest group of flags. Each is copied
                        // unchanged into target.MailboxFeatures.Features under a mark named after
                        // the target property.
                        ExchangePropertyFeaturesSettingsElement features = mailboxFeatures.Features;
                        if (null != features)
                        {
                            using (new SectionMark("OutlookWebAppEnabled"))
                            {
                                // Each feature flag is assigned independently, so a false value
                                // for one feature has no effect on the others.
                                target.MailboxFeatures.Features.OutlookWebAppEnabled = features.OutlookWebAppEnabled;
                            }
                            using (new SectionMark("ExchangeActiveSyncEnabled"))
                            {
                                target.MailboxFeatures.Features.ExchangeActiveSyncEnabled = features.ExchangeActiveSyncEnabled;
                            }
                            using (new SectionMark("UnifiedMessagingEnabled"))
                            {
                                target.MailboxFeatures.Features.UnifiedMessagingEnabled = features.UnifiedMessagingEnabled;
                            }
                            using (new SectionMark("MapiEnabled"))
                            {
                                target.MailboxFeatures.Features.MapiEnabled = features.MapiEnabled;
                            }
                            using (new SectionMark("Pop3Enabled"))
                            {
                                target.MailboxFeatures.Features.Pop3Enabled = features.Pop3Enabled;
                            }
                            using (new SectionMark("ImapEnabled"))
                            {
                                target.MailboxFeatures.Features.ImapEnabled = features.ImapEnabled;
                            }
                            using (new SectionMark("ArchivingEnabled"))
                            {
                                target.MailboxFeatures.Features.ArchivingEnabled = features.ArchivingEnabled;
                            }
                            using (new SectionMark("OutlookMobileAccessEnabled"))
                            {
                                target.MailboxFeatures.Features.OutlookMobileAccessEnabled = features.OutlookMobileAccessEnabled;
                            }
                            using (new SectionMark("UserInitiatedSyncEnabled"))
                            {
                                // The source spells the property UserInitiatedSynchEnabled; the
                                // target and the mark use UserInitiatedSyncEnabled, and the value
                                // is copied unchanged.
                                target.MailboxFeatures.Features.UserInitiatedSyncEnabled = features.UserInitiatedSynchEnabled;
                            }
                            using (new SectionMark("UpToDateNotificationsEnabled"))
                            {
                                target.MailboxFeatures.Features.UpToDateNotificationsEnabled = features.UpToDateNotificationsEnabled;
                            }
                            using (new SectionMark("RetentionHoldEnabled"))
                            {
                                target.MailboxFeatures.Features.RetentionHoldEnabled = features.RetentionHoldEnabled;
                            }
                            using (new SectionMark("LitigationHoldEnabled"))
                            {
                                target.MailboxFeatures.Features.LitigationHoldEnabled = features.LitigationHoldEnabled;
                            }
                            using (new SectionMark("OwaForDevicesEnabled"))
                            {
                                target.MailboxFeatures.Features.OwaForDevicesEnabled = features.OwaForDevicesEnabled;
                            }
                        }
                    }
                    using (new SectionMark("MailFlow"))
                    {
                        // This is a second mail flow block with the same element types and mark
                        // names as the top-level one. It reads mailboxFeatures.MailFlowSettings
                        // and writes target.MailboxFeatures.MailFlowSettings, so the two sets of
                        // values are independent. The local names repeat those of the earlier
                        // block, which is allowed because the earlier locals went out of scope
                        // when the top-level MailFlow using block closed.
                        ExchangePropertyMailFlowSettingsElement mailFlow = mailboxFeatures.MailFlowSettings;
                        if (null != mailFlow)
                        {
                            using (new SectionMark("DeliveryOptions"))
                            {
                                // As in the top-level block, each of the three sub-elements is
                                // tested separately, and a null one skips only its own flags.
                                ExchangePropertyDeliveryOptionsElement delivery = mailFlow.DeliveryOptions;
                                if (null != delivery)
                                {
                                    using (new SectionMark("ForwardingAddressEnabled"))
                                    {
                                        // Target path four levels deep: MailboxFeatures,
                                        // MailFlowSettings and DeliveryOptions must all be
                                        // non-null on the target.
                                        target.MailboxFeatures.MailFlowSettings.DeliveryOptions.ForwardingAddressEnabled = delivery.ForwardingAddressEnabled;
                                    }
                                    using (new SectionMark("RecipientsLimitsEnabled"))
                                    {
                                        target.MailboxFeatures.MailFlowSettings.DeliveryOptions.RecipientsLimitsEnabled = delivery.RecipientsLimitsEnabled;
                                    }
                                }
                            }
                            using (new SectionMark("MessageSizeRestrictions"))
                            {
                                ExchangePropertyMessageSizeRestrictionsElement messageSize = mailFlow.MessageSizeRestrictions;
                                if (null != messageSize)
                                {
                                    using (new SectionMark("MaxReceivingMessageSizeEnabled"))
                                    {
                                        // Receive and send size flags are copied individually into
                                        // the nested target object.
                                        target.MailboxFeatures.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled = messageSize.MaxReceivingMessageSizeEnabled;
                                    }
                                    using (new SectionMark("MaxSendingMessageSizeEnabled"))
                                    {
                                        target.MailboxFeatures.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled = messageSize.MaxSendingMessageSizeEnabled;
                                    }
                                }
                            }
                            using (new SectionMark("MessageDeliveryRestrictions"))
                            {
                                // These accept and reject flags end up in a third target location,
                                // distinct from both the top-level MessageDeliveryRestrictions and
                                // target.MailFlow.MessageDeliveryRestrictions.
                                ExchangePropertyDeliveryManagementElement messageDelivery = mailFlow.MessageDeliveryRestrictions;
                                if (null != messageDelivery)
                                {
                                    using (new SectionMark("AcceptMessagesFromEnabled"))
                                    {
                                        target.MailboxFeatures.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = messageDelivery.AcceptMessagesFromEnabled;
                                    }
                                    using (new SectionMark("RejectMessagesFromEnabled"))
                                    {
                                        target.MailboxFeatures.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled = messageDelivery.RejectMessagesFromEnabled;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes true into the target's flags without consulting any source, visiting the sections
        /// in the same order and under the same mark names as MigrateCore. There are no null checks
        /// here, so every target sub-object written below must exist; otherwise the first missing
        /// one throws NullReferenceException.
        /// </summary>
        protected override void SetDefaultsCore()
        {
            // Unlike MigrateCore, there is no null-test step between a section mark and its inner
            // marks, so each section mark directly wraps its property writes.
            using (new SectionMark("General"))
            {
                using (new SectionMark("AliasEnabled"))
                {
                    // Each General flag is set to true under the same inner mark name MigrateCore
                    // uses, including ArchiveDatabaseEnabled below.
                    target.General.AliasEnabled = true;
                }
                using (new SectionMark("SimpleDisplayNameEnabled"))
                {
                    target.General.SimpleDisplayNameEnabled = true;
                }
                using (new SectionMark("HideFromExAddressListEnabled"))
                {
                    target.General.HideFromExAddressListEnabled = true;
                }
                using (new SectionMark("MailboxDatabaseEnabled"))
                {
                    target.General.MailboxDatabaseEnabled = true;
                }
                using (new SectionMark("AdministrativeGroupEnabled"))
                {
                    target.General.AdministrativeGroupEnabled = true;
                }
                using (new SectionMark("ExpansionServerEnabled"))
                {
                    target.General.ExpansionServerEnabled = true;
                }
                using (new SectionMark("SendOofMsgToOriginatorEnabled"))
                {
                    target.General.SendOofMsgToOriginatorEnabled = true;
                }
                using (new SectionMark("SendDeliveryReportsEnabled"))
                {
                    target.General.SendDeliveryReportsEnabled = true;
                }
                using (new SectionMark("MapiRichTextFormatEnabled"))
                {
                    target.General.MapiRichTextFormatEnabled = true;
                }
                using (new SectionMark("ArchiveDatabaseEnabled"))
                {
                    target.General.ArchiveDatabaseEnabled = true;
                }
                using (new SectionMark("CustomAttributesEnabled"))
                {
                    target.General.CustomAttributesEnabled = true;
                }
            }
            // The e-mail address defaults turn on both flags that MigrateCore would otherwise copy
            // from the source.
            using (new SectionMark("EmailAddresses"))
            {
                using (new SectionMark("EmailAddressesEnabled"))
                {
                    target.EmailAddresses.EmailAddressesEnabled = true;
                }
                using (new SectionMark("AutoUpdateBasedOnPolicyEnabled"))
                {
                    target.EmailAddresses.AutoUpdateBasedOnPolicyEnabled = true;
                }
            }
            // The mailbox usage defaults switch on the four usage flags.
            using (new SectionMark("MailboxUsage"))
            {
                using (new SectionMark("UsageInfoEnabled"))
                {
                    target.MailboxUsage.UsageInfoEnabled = true;
                }
                using (new SectionMark("LastLogonEnabled"))
                {
                    target.MailboxUsage.LastLogonEnabled = true;
                }
                using (new SectionMark("StorageQuotasEnabled"))
                {
                    target.MailboxUsage.StorageQuotasEnabled = true;
                }
                using (new SectionMark("DeletedItemsRetentionEnabled"))
                {
                    target.MailboxUsage.DeletedItemsRetentionEnabled = true;
                }
            }
            // A single-flag section with no inner mark, matching its shape in MigrateCore.
            using (new SectionMark("MailTipEnabled"))
            {
                target.MailTip.Enabled = true;
            }
            // The delegation defaults enable send-as, send-on-behalf and full access.
            using (new SectionMark("Delegation"))
            {
                using (new SectionMark("SendAsEnabled"))
                {
                    target.Delegation.SendAsEnabled = true;
                }
                using (new SectionMark("SendOnBehalfOfEnabled"))
                {
                    target.Delegation.SendOnBehalfOfEnabled = true;
                }
                using (new SectionMark("FullAccessEnabled"))
                {
                    target.Delegation.FullAccessEnabled = true;
                }
            }
            // Defaults for the top-level delivery restrictions only; the mail flow copies further
            // down receive their own defaults.
            using (new SectionMark("MessageDeliveryRestrictions"))
            {
                using (new SectionMark("AcceptMessagesFromEnabled"))
                {
                    target.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = true;
                }
                using (new SectionMark("RejectMessagesFromEnabled"))
                {
                    target.MessageDeliveryRestrictions.RejectMessagesFromEnabled = true;
                }
            }
            using (new SectionMark("MessageApproval"))
            {
                using (new SectionMark("ModerationSwitchEnabled"))
                {
                    // The switch is set to true directly. This agrees with the rule MigrateCore
                    // applies: with ModeratorsEnabled, DoNotRequireMsgApprovalEnabled and
                    // NotificationsEnabled all true, the OR would also yield true.
                    target.MessageApproval.ModerationSwitchEnabled = true;
                }
                using (new SectionMark("ModeratorsEnabled"))
                {
                    target.MessageApproval.ModeratorsEnabled = true;
                }
                using (new SectionMark("DoNotRequireMsgApprovalEnabled"))
                {
                    target.MessageApproval.DoNotRequireMsgApprovalEnabled = true;
                }
                using (new SectionMark("NotificationsEnabled"))
                {
                    target.MessageApproval.NotificationsEnabled = true;
                }
            }
            // Defaults for the top-level MailFlow branch. The MailboxFeatures MailFlowSettings
            // branch near the end gets its own identical set, since the two are separate target
            // objects.
            using (new SectionMark("MailFlow"))
            {
                using (new SectionMark("DeliveryOptions"))
                {
                    using (new SectionMark("ForwardingAddressEnabled"))
                    {
                        target.MailFlow.DeliveryOptions.ForwardingAddressEnabled = true;
                    }
                    using (new SectionMark("RecipientsLimitsEnabled"))
                    {
                        target.MailFlow.DeliveryOptions.RecipientsLimitsEnabled = true;
                    }
                }
                using (new SectionMark("MessageSizeRestrictions"))
                {
                    using (new SectionMark("MaxReceivingMessageSizeEnabled"))
                    {
                        target.MailFlow.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled = true;
                    }
                    using (new SectionMark("MaxSendingMessageSizeEnabled"))
                    {
                        target.MailFlow.MessageSizeRestrictions.MaxSendingMessageSizeEnabled = true;
                    }
                }
                // This nested MessageDeliveryRestrictions mark sits under MailFlow, mirroring the
                // nesting used in MigrateCore.
                using (new SectionMark("MessageDeliveryRestrictions"))
                {
                    using (new SectionMark("AcceptMessagesFromEnabled"))
                    {
                        target.MailFlow.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = true;
                    }
                    using (new SectionMark("RejectMessagesFromEnabled"))
                    {
                        target.MailFlow.MessageDeliveryRestrictions.RejectMessagesFromEnabled = true;
                    }
                }
            }
            // Calendar has a single Enabled flag, defaulted to true with no inner mark.
            using (new SectionMark("CalendarEnabled"))
            {
                target.Calendar.Enabled = true;
            }
            using (new SectionMark("AutomaticReplies"))
            {
                using (new SectionMark("AutomaticRepliesSwitchEnabled"))
                {
                    // Setting the switch to true matches what MigrateCore would derive when
                    // TimePeriodEnabled, InsideMyOrganizationEnabled and
                    // OutsideMyOrganizationEnabled are all true, as they are set just below.
                    target.AutomaticReplies.AutomaticRepliesSwitchEnabled = true;
                }
                using (new SectionMark("TimePeriodEnabled"))
                {
                    target.AutomaticReplies.TimePeriodEnabled = true;
                }
                using (new SectionMark("InsideMyOrganizationEnabled"))
                {
                    target.AutomaticReplies.InsideMyOrganizationEnabled = true;
                }
                using (new SectionMark("OutsideMyOrganizationEnabled"))
                {
                    target.AutomaticReplies.OutsideMyOrganizationEnabled = true;
                }
            }
            // The mailbox features defaults cover the Policies, Features and MailFlow sub-sections
            // in the same order as MigrateCore.
            using (new SectionMark("MailboxFeatures"))
            {
                using (new SectionMark("Policies"))
                {
                    // Each of the five policy flags is set to true.
                    using (new SectionMark("ManagedFolderPolicyEnabled"))
                    {
                        target.MailboxFeatures.Policies.ManagedFolderPolicyEnabled = true;
                    }
                    using (new SectionMark("SharingPolicyEnabled"))
                    {
                        target.MailboxFeatures.Policies.SharingPolicyEnabled = true;
                    }
                    using (new SectionMark("RoleAssignmentPolicyEnabled"))
                    {
                        target.MailboxFeatures.Policies.RoleAssignmentPolicyEnabled = true;
                    }
                    using (new SectionMark("RetentionPolicyEnabled"))
                    {
                        target.MailboxFeatures.Policies.RetentionPolicyEnabled = true;
                    }
                    using (new SectionMark("AddressBookPolicyEnabled"))
                    {
                        target.MailboxFeatures.Policies.AddressBookPolicyEnabled = true;
                    }
                }
                using (new SectionMark("Features"))
                {
                    // The feature defaults are written one property at a time, each under a mark
                    // named after the target property.
                    using (new SectionMark("OutlookWebAppEnabled"))
                    {
                        target.MailboxFeatures.Features.OutlookWebAppEnabled = true;
                    }
                    using (new SectionMark("ExchangeActiveSyncEnabled"))
                    {
                        target.MailboxFeatures.Features.ExchangeActiveSyncEnabled = true;
                    }
                    using (new SectionMark("UnifiedMessagingEnabled"))
                    {
                        target.MailboxFeatures.Features.UnifiedMessagingEnabled = true;
                    }
                    using (new SectionMark("MapiEnabled"))
                    {
                        target.MailboxFeatures.Features.MapiEnabled = true;
                    }
                    using (new SectionMark("Pop3Enabled"))
                    {
                        target.MailboxFeatures.Features.Pop3Enabled = true;
                    }
                    using (new SectionMark("ImapEnabled"))
                    {
                        target.MailboxFeatures.Features.ImapEnabled = true;
                    }
                    using (new SectionMark("ArchivingEnabled"))
                    {
                        target.MailboxFeatures.Features.ArchivingEnabled = true;
                    }
                    using (new SectionMark("OutlookMobileAccessEnabled"))
                    {
                        target.MailboxFeatures.Features.OutlookMobileAccessEnabled = true;
                    }
                    using (new SectionMark("UserInitiatedSyncEnabled"))
                    {
                        // The mark and target property use the UserInitiatedSyncEnabled spelling,
                        // the same as the target side in MigrateCore.
                        target.MailboxFeatures.Features.UserInitiatedSyncEnabled = true;
                    }
                    using (new SectionMark("UpToDateNotificationsEnabled"))
                    {
                        target.MailboxFeatures.Features.UpToDateNotificationsEnabled = true;
                    }
                    using (new SectionMark("RetentionHoldEnabled"))
                    {
                        target.MailboxFeatures.Features.RetentionHoldEnabled = true;
                    }
                    using (new SectionMark("LitigationHoldEnabled"))
                    {
                        target.MailboxFeatures.Features.LitigationHoldEnabled = true;
                    }
                }
                // The nested mail flow defaults repeat the top-level MailFlow block, but write
                // target.MailboxFeatures.MailFlowSettings instead.
                using (new SectionMark("MailFlow"))
                {
                    using (new SectionMark("DeliveryOptions"))
                    {
                        using (new SectionMark("ForwardingAddressEnabled"))
                        {
                            target.MailboxFeatures.MailFlowSettings.DeliveryOptions.ForwardingAddressEnabled = true;
                        }
                        using (new SectionMark("RecipientsLimitsEnabled"))
                        {
                            target.MailboxFeatures.MailFlowSettings.DeliveryOptions.RecipientsLimitsEnabled = true;
                        }
                    }
                    using (new SectionMark("MessageSizeRestrictions"))
                    {
                        using (new SectionMark("MaxReceivingMessageSizeEnabled"))
                        {
                            // The receive size flag defaults to true here as well as in the
                            // top-level MailFlow branch.
                            target.MailboxFeatures.MailFlowSettings.MessageSizeRestrictions.MaxReceivingMessageSizeEnabled = true;
                        }
                        using (new SectionMark("MaxSendingMessageSizeEnabled"))
                        {
                            target.MailboxFeatures.MailFlowSettings.MessageSizeRestrictions.MaxSendingMessageSizeEnabled = true;
                        }
                    }
                    using (new SectionMark("MessageDeliveryRestrictions"))
                    {
                        using (new SectionMark("AcceptMessagesFromEnabled"))
                        {
                            // The last defaults enable accept and reject restrictions for the
                            // mailbox features mail flow. These are independent of the two other
                            // delivery restriction objects set earlier.
                            target.MailboxFeatures.MailFlowSettings.MessageDeliveryRestrictions.AcceptMessagesFromEnabled = true;
                        }
                        using (new SectionMark("RejectMessagesFromEnabled"))
                        {
                            target.MailboxFeatures.MailFlowSettings.MessageDeliveryRestrictions.RejectMessagesFromEnabled = true;
                        }
                    }
                }
            }
        }
    }
}
