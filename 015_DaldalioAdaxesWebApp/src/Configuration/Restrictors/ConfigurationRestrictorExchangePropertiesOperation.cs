/*
 * Enforces per-field read and write permissions on Exchange recipient property DTOs. Two settings
 * objects, one for reading and one for writing, start from defaults, and MergeAllowRead or
 * MergeAllowWrite merge more settings into them. The Filter methods then null, clear or reset, in
 * place, every field the read settings hide before the data is returned. The Ensure methods leave
 * the DTO unchanged and throw a WebApiException with status 405 on the first incoming change the
 * write settings forbid. Both public entry points handle the fields shared by all recipient kinds
 * first, then branch on the first non-null of AsMailbox, AsContact, AsGroup and AsResource.
 */
using System;
using System.Globalization;
using System.Net;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors {
    /// <summary>
    /// Keeps visibility and editability as separate state, so a field can be shown but not
    /// editable, or the reverse. The nested mailboxStorages restrictor carries its own allowed
    /// state.
    /// </summary>
    public class ConfigurationRestrictorExchangePropertiesOperation : ConfigurationRestrictorOperation,
        IConfigurationRestrictorExchangePropertiesOperation {

        /// <summary>
        /// A null argument returns silently, unlike EnsureExchangePropertiesRestrictions, which
        /// throws. Only one type-specific branch runs, in the order mailbox, contact, group,
        /// resource. If more than one As* view were set, only the first in that order would be
        /// filtered.
        /// </summary>
        public void FilterExchangeProperties(ExchangePropertiesDto props) {
            if (props == null) {
                return;
            }

            // The common step runs before the type branch and reads AsMailbox, AsGroup and
            // AsContact itself to decide which mail-flow settings apply.
            FilterCommonExchangeProperties(props);

            if (props.AsMailbox != null) {
                FilterMailboxExchangeProperties(props.AsMailbox);
            } else if (props.AsContact != null) {
                FilterContactExchangeProperties(props.AsContact);
            } else if (props.AsGroup != null) {
                FilterGroupExchangeProperties(props.AsGroup);
            } else if (props.AsResource != null) {
                FilterResourceMailboxExchangeProperties(props.AsResource);
            }
        }

        /// <summary>
        /// Public so usage info fetched on its own can be filtered; FilterMailboxExchangeProperties
        /// also calls it for a mailbox's UsageInfo. A null argument is ignored.
        /// </summary>
        public void FilterMailboxUsageInfo(ExchangeMailboxUsageInfo? usageInfo) {
            if (usageInfo == null) {
                return;
            }

            // Hiding usage nulls both quota values but writes zero into Size and TotalItemCount,
            // so callers see 0 rather than a missing value for those two.
            if (!readSettings.MailboxUsage.UsageInfoEnabled) {
                usageInfo.ProhibitSendQuota = null;
                usageInfo.IssueWarningQuota = null;
                usageInfo.Size = 0;
                usageInfo.TotalItemCount = 0;
            }

            if (!readSettings.MailboxUsage.LastLogonEnabled) {
                // The last logon date is overwritten with DateTime.MinValue, not nulled, when the
                // last-logon setting is off.
                usageInfo.LastLogonDate = DateTime.MinValue;
            }
        }

        public void FilterAutoReplyConfiguration(ExchangeAutoReplyValueDto? autoReplyConfiguration) {
            if (autoReplyConfiguration == null) {
                return;
            }

            // The on/off state and schedule flag are forced off only when all four auto-reply read
            // sections are disabled. For example, if only TimePeriodEnabled is true, Enabled and
            // ScheduleEnabled stay as they are, the start and end times remain, and both messages
            // are nulled by the checks below.
            if (!readSettings.AutomaticReplies.AutomaticRepliesSwitchEnabled &&
                !readSettings.AutomaticReplies.TimePeriodEnabled &&
                !readSettings.AutomaticReplies.InsideMyOrganizationEnabled &&
                !readSettings.AutomaticReplies.OutsideMyOrganizationEnabled) {

                autoReplyConfiguration.Enabled = false;
                autoReplyConfiguration.ScheduleEnabled = false;
            }

            // Each of the three checks below clears only its own fields and does not depend on the
            // combined check above.
            if (!readSettings.AutomaticReplies.TimePeriodEnabled) {
                autoReplyConfiguration.StartTime = null;
                autoReplyConfiguration.EndTime = null;
            }

            if (!readSettings.AutomaticReplies.InsideMyOrganizationEnabled) {
                autoReplyConfiguration.InternalMessage = null;
            }

            // Hiding external replies also resets the audience to None, so no external audience is
            // shown without a message.
            if (!readSettings.AutomaticReplies.OutsideMyOrganizationEnabled) {
                autoReplyConfiguration.ExternalMessage = null;
                autoReplyConfiguration.ExternalAudience = AutoReplyExternalAudienceType.None;
            }
        }

        /// <summary>
        /// Reports only the read-side flag; the write-side SendAs flag is checked separately in
        /// EnsureCommonExchangePropertiesRestrictions. FilterCommonExchangeProperties uses this
        /// method to decide whether to null SendAs.
        /// </summary>
        public bool IsSendAsEnabled() {
            var isEnabled = readSettings.Delegation.SendAsEnabled;
            return isEnabled;
        }

        /// <summary>
        /// Read-side flag only; nothing in this class filters or checks calendar permissions
        /// against it.
        /// </summary>
        public bool IsCalendarPermissionEnabled() {
            var isEnabled = readSettings.CalendarPermissions.Enabled;
            return isEnabled;
        }

        /// <summary>
        /// Read-side flag. The filters read the same Delegation.FullAccessEnabled value directly to
        /// null FullAccess on mailboxes and resource mailboxes.
        /// </summary>
        public bool IsFullAccessEnabled() {
            var isEnabled = readSettings.Delegation.FullAccessEnabled;
            return isEnabled;
        }

        /// <summary>
        /// Read-side flag only. The write side checks Members.Enabled against MailboxMembers in
        /// EnsureMailboxExchangePropertiesRestrictions.
        /// </summary>
        public bool IsMailboxMembersEnabled() {
            var isEnabled = readSettings.Members.Enabled;
            return isEnabled;
        }

        /// <summary>
        /// Validates an incoming change without modifying it. Every check throws on the first
        /// forbidden field, so later fields are not examined. The common check runs before the
        /// type-specific one, so a denied common field is the one reported even when a
        /// type-specific field is also denied.
        /// </summary>
        public void EnsureExchangePropertiesRestrictions(ExchangePropertiesDto props) {
            if (props == null) {
                throw new ArgumentNullException(nameof(props));
            }
            EnsureCommonExchangePropertiesRestrictions(props);
            if (props.AsMailbox != null) {
                EnsureMailboxExchangePropertiesRestrictions(props.AsMailbox);
            } else if (props.AsContact != null) {
                EnsureContactExchangePropertiesRestrictions(props.AsContact);
            } else if (props.AsGroup != null) {
                EnsureGroupExchangePropertiesRestrictions(props.AsGroup);
            } else if (props.AsResource != null) {
                EnsureResourceMailboxExchangePropertiesRestrictions(props.AsResource);
            }
        }

        /// <summary>
        /// Exposes the nested restrictor for mailbox storages. Its allowed state is only ever set
        /// by the two merge methods, and only when the merged settings enable archiving.
        /// </summary>
        public IConfigurationRestrictorOperation MailboxStorages => mailboxStorages;

        /// <summary>
        /// Reads the mobile devices flag from the read settings' mailbox features; no filter or
        /// check in this class uses it.
        /// </summary>
        public bool IsMobileDevicesEnabled()
        {
            var isEnabled = readSettings.MailboxFeatures.Features.MobileDevicesEnabled;
            return isEnabled;
        }

        /// <summary>
        /// Merges the given settings into readSettings, then always calls the inherited
        /// SetIsAllowed, so any merge marks this restrictor allowed whatever the settings contain.
        /// </summary>
        internal void MergeAllowRead(ExchangePropertiesSettingsDto settings) {
            readSettings.MergeWith(settings);

            // Archiving in the incoming settings opens mailbox storages. Because both merge
            // methods do this, archiving enabled for either reading or writing is enough.
            if (settings.MailboxFeatures.Features.ArchivingEnabled) {
                mailboxStorages.SetIsAllowed();
            }
            SetIsAllowed();
        }

        /// <summary>
        /// Same steps as MergeAllowRead, but the settings go into writeSettings, which the Ensure
        /// methods consult.
        /// </summary>
        internal void MergeAllowWrite(ExchangePropertiesSettingsDto settings) {
            writeSettings.MergeWith(settings);

            if (settings.MailboxFeatures.Features.ArchivingEnabled) {
                mailboxStorages.SetIsAllowed();
            }
            SetIsAllowed();
        }

        /// <summary>
        /// Hidden reference and text fields become null, and hidden boolean flags become false.
        /// Custom attributes are emptied in place with Clear instead of being replaced. A null
        /// collection is left null by the null-conditional call.
        /// </summary>
        private void FilterCommonExchangeProperties(ExchangePropertiesDto props) {
            if (!readSettings.General.AliasEnabled) {
                props.Alias = null;
            }

            if (!readSettings.General.SimpleDisplayNameEnabled) {
                props.SimpleDisplayName = null;
            }

            if (!readSettings.EmailAddresses.EmailAddressesEnabled) {
                props.EmailAddresses = null;
            }

            if (!readSettings.EmailAddresses.AutoUpdateBasedOnPolicyEnabled) {
                props.EmailAddressPolicyEnabled = false;
            }

            if (!readSettings.General.HideFromExAddressListEnabled) {
                props.HiddenFromAddressList = false;
            }

            if (!readSettings.General.CustomAttributesEnabled) {
                props.CustomAttributes?.Clear();
            }

            if (!readSettings.MailTip.Enabled) {
                props.MailTip = null;
            }

            if (!IsSendAsEnabled()) {
                props.SendAs = null;
            }

            if (!readSettings.Delegation.SendOnBehalfOfEnabled) {
                props.GrantSendOnBehalfTo = null;
            }

            // The mail-flow settings are chosen by recipient kind. A mailbox uses
            // MailboxFeatures.MailFlowSettings and also filters delivery options. A group uses
            // MessageApproval, MailFlow size limits and the top-level MessageDeliveryRestrictions.
            // A contact uses both from MailFlow. For a resource mailbox, or when no As* view is
            // set, both stay null and the two calls at the end change nothing.
            var mailFlowSettings = props.MailFlowSettings;
            if (mailFlowSettings != null) {

                // Starting at null means "no settings" for the helpers, which return immediately
                // when their settings argument is null.
                ExchangeMessageSizeRestrictionsSettingsDto? msgSizeRestrictionsSettings = null;
                ExchangeMessageDeliveryRestrictionsSettingsDto? msgDeliveryRestrictionsSettings = null;
                if (props.AsMailbox != null) {
                    var settings = readSettings.MailboxFeatures.MailFlowSettings;
                    var deliveryOptionSettings = settings.DeliveryOptions;
                    // Delivery options are filtered only on the mailbox path; groups and contacts
                    // keep theirs untouched here.
                    FilterDeliveryOptions(mailFlowSettings.DeliveryOptions, deliveryOptionSettings);

                    msgSizeRestrictionsSettings = settings.MessageSizeRestrictions;
                    msgDeliveryRestrictionsSettings = settings.MessageDeliveryRestrictions;

                } else if (props.AsGroup != null) {
                    var msgApprovalSettings = readSettings.MessageApproval;
                    // Moderation is filtered only for groups, using the group-level
                    // MessageApproval settings.
                    FilterMessageApproval(mailFlowSettings.MessageModeration, msgApprovalSettings);

                    msgSizeRestrictionsSettings = readSettings.MailFlow.MessageSizeRestrictions;
                    msgDeliveryRestrictionsSettings = readSettings.MessageDeliveryRestrictions;

                } else if (props.AsContact != null) {

                    msgSizeRestrictionsSettings = readSettings.MailFlow.MessageSizeRestrictions;
                    msgDeliveryRestrictionsSettings = readSettings.MailFlow.MessageDeliveryRestrictions;
                }

                // Both calls run after the branch, so size and delivery limits are filtered with
                // whichever settings the branch picked.
                FilterMessageSizeRestrictions(mailFlowSettings.MessageSizeRestrictions, msgSizeRestrictionsSettings);
                FilterMessageDeliveryRestrictions(mailFlowSettings.MessageDeliveryRestrictions, msgDeliveryRestrictionsSettings);
            }
        }

        /// <summary>
        /// ExternalEmailAddress is tied to the same EmailAddressesEnabled flag that hides the
        /// common EmailAddresses list. A hidden MAPI rich-text choice is reset to
        /// UseDefaultSettings rather than nulled.
        /// </summary>
        private void FilterContactExchangeProperties(ExchangeMailContactPropertiesDto contactParameters) {

            if (!readSettings.EmailAddresses.EmailAddressesEnabled) {
                contactParameters.ExternalEmailAddress = null;
            }

            if (!readSettings.General.MapiRichTextFormatEnabled) {
                contactParameters.UseMapiRichTextFormat = UseMapiRichTextFormatType.UseDefaultSettings;
            }
        }

        /// <summary>
        /// Group-only fields: a hidden expansion server is nulled, and hidden flags are set to
        /// false.
        /// </summary>
        private void FilterGroupExchangeProperties(ExchangeMailGroupPropertiesDto groupParameters) {

            if (!readSettings.General.ExpansionServerEnabled) {
                groupParameters.ExpansionServer = null;
            }

            if (!readSettings.General.SendOofMsgToOriginatorEnabled) {
                groupParameters.SendOofMessageToOriginator = false;
            }

            // One setting governs both delivery-report flags, so they are always hidden together.
            if (!readSettings.General.SendDeliveryReportsEnabled) {
                groupParameters.ReportToManager = false;
                groupParameters.ReportToOriginator = false;
            }
        }

        /// <summary>
        /// Resource mailboxes read AddressBookPolicyEnabled from General, whereas ordinary
        /// mailboxes read it from MailboxFeatures.Policies in FilterMailboxPolicies.
        /// </summary>
        private void FilterResourceMailboxExchangeProperties(ExchangeResourceMailboxPropertiesDto resourceMailboxParameters) {

            if (!readSettings.General.AddressBookPolicyEnabled) {
                resourceMailboxParameters.AddressBookPolicy = null;
            }

            if (!readSettings.General.MailboxDatabaseEnabled) {
                resourceMailboxParameters.StorageDatabase = null;
            }

            if (!readSettings.General.CapacityEnabled) {
                // A hidden capacity is set to -1, not null. The write check in
                // EnsureResourceMailboxExchangePropertiesRestrictions treats any non-null capacity
                // as a change, so a filtered DTO sent back unchanged would be rejected when
                // capacity writing is also off.
                resourceMailboxParameters.ResourceCapacity = -1;
            }

            if (!readSettings.BookingDelegates.DelegatesEnabled) {
                resourceMailboxParameters.ResourceDelegates = null;
                resourceMailboxParameters.ForwardRequestsToDelegates = false;
            }

            // With booking requests hidden, the processing mode falls back to the no-action value,
            // and both in-policy lists are nulled with their modes set to None, so no mode is
            // shown without its list.
            if (!readSettings.BookingDelegates.BookingRequestsEnabled) {
                resourceMailboxParameters.InPolicyRequestsProcessingMode =
                    ADM_EXCHANGE_INPOLICYREQUEST_PROC_MODE_ENUM.ADM_EXCHANGE_IPRPM_NO_ACTION;
                resourceMailboxParameters.InPolicyBookFromMode = ExchangeSelectItemsMode.None;
                resourceMailboxParameters.InPolicyBookFrom = null;
                resourceMailboxParameters.InPolicyRequestFromMode = ExchangeSelectItemsMode.None;
                resourceMailboxParameters.InPolicyRequestFrom = null;
            }

            // Only the out-of-policy request list and its mode are affected here; in-policy fields
            // are governed by the previous check.
            if (!readSettings.BookingDelegates.OutOfPolicyRequestsEnabled) {
                resourceMailboxParameters.OutPolicyRequestFromMode = ExchangeSelectItemsMode.None;
                resourceMailboxParameters.OutPolicyRequestFrom = null;
            }

            // All booking policy fields share one switch. Hidden flags become false and hidden
            // numeric and reply fields become null.
            if (!readSettings.BookingPolicies.Enabled) {
                resourceMailboxParameters.AllowRecurringMeetings = false;
                resourceMailboxParameters.ScheduleOnlyDuringWorkHours = false;
                resourceMailboxParameters.EnforceSchedulingHorizon = false;
                resourceMailboxParameters.BookingWindowInDays = null;
                resourceMailboxParameters.MaximumDurationInMinutes = null;
                resourceMailboxParameters.MeetingOrganizerReply = null;
                resourceMailboxParameters.SendOrganizerInfoOnRequestDeclined = false;
            }

            // The same Calendar.Enabled flag also drives FilterCalendarSettings for ordinary
            // mailboxes.
            if (!readSettings.Calendar.Enabled) {
                resourceMailboxParameters.DeleteAttachments = false;
                resourceMailboxParameters.DeleteComments = false;
                resourceMailboxParameters.DeleteSubject = false;
                resourceMailboxParameters.DeleteNonCalendarItems = false;
                resourceMailboxParameters.AddOrganizerToSubject = false;
                resourceMailboxParameters.RemovePrivateProperty = false;
                resourceMailboxParameters.TentativePendingApproval = false;
            }

            if (!readSettings.Delegation.FullAccessEnabled) {
                resourceMailboxParameters.FullAccess = null;
            }
        }

        /// <summary>
        /// Mailbox-specific filtering. Each helper it calls returns early on a null sub-object, so
        /// a partially filled DTO is filtered without null checks here.
        /// </summary>
        private void FilterMailboxExchangeProperties(ExchangeMailboxPropertiesDto mailboxParameters) {
            if (!readSettings.General.MailboxDatabaseEnabled) {
                mailboxParameters.StorageDatabase = null;
            }

            FilterCalendarSettings(mailboxParameters.CalendarSettings);
            // Reuses the public usage filter, so usage info filtered as part of a mailbox follows
            // the same rules as usage info filtered on its own.
            FilterMailboxUsageInfo(mailboxParameters.UsageInfo);
            FilterMailboxStorageQuotas(mailboxParameters.StorageQuotas);
            FilterAutoReplyConfiguration(mailboxParameters.AutoReply);
            FilterMailboxPolicies(mailboxParameters);

            if (!readSettings.Delegation.FullAccessEnabled) {
                mailboxParameters.FullAccess = null;
            }

            var featuresSettings = readSettings.MailboxFeatures.Features;
            // The result is assigned back. FilterExchangeFeatures returns the same instance it was
            // given, with hidden features nulled, or null when there were no features.
            mailboxParameters.Features = FilterExchangeFeatures(mailboxParameters.Features, featuresSettings);
        }

        /// <summary>
        /// Returns without changes when either the limits or their settings are null, which
        /// includes the resource-mailbox path where no settings were picked.
        /// </summary>
        private static void FilterMessageSizeRestrictions(ExchangeMessageSizeRestrictions? messageSizeRestrictions,
            ExchangeMessageSizeRestrictionsSettingsDto? messageSizeRestrictionsSettings) {
            if (messageSizeRestrictions == null || messageSizeRestrictionsSettings == null) {
                return;
            }

            if (!messageSizeRestrictionsSettings.MaxSendingMessageSizeEnabled) {
                messageSizeRestrictions.MaxSendSize = null;
            }

            if (!messageSizeRestrictionsSettings.MaxReceivingMessageSizeEnabled) {
                messageSizeRestrictions.MaxReceiveSize = null;
            }
        }

        /// <summary>
        /// AcceptMessagesFromEnabled governs both the sender-authentication flag and the accept
        /// list; only the reject list has its own switch.
        /// </summary>
        private static void FilterMessageDeliveryRestrictions(ExchangeMessageDeliveryRestrictions? messageDeliveryRestrictions,
            ExchangeMessageDeliveryRestrictionsSettingsDto? messageDeliveryRestrictionsSettings) {

            if (messageDeliveryRestrictions == null || messageDeliveryRestrictionsSettings == null) {
                return;
            }

            if (!messageDeliveryRestrictionsSettings.AcceptMessagesFromEnabled) {
                messageDeliveryRestrictions.RequireSenderAuthentication = false;
            }

            if (!messageDeliveryRestrictionsSettings.AcceptMessagesFromEnabled) {
                messageDeliveryRestrictions.AcceptMessagesOnlyFrom = null;
            }

            if (!messageDeliveryRestrictionsSettings.RejectMessagesFromEnabled) {
                messageDeliveryRestrictions.RejectMessagesFrom = null;
            }
        }

        /// <summary>
        /// The forwarding address and the deliver-and-forward flag are hidden together. A hidden
        /// recipient limit becomes -1 rather than null.
        /// </summary>
        private static void FilterDeliveryOptions(ExchangeDeliveryOptionsDto? deliveryOptions,
            ExchangeDeliveryOptionsSettingsDto? deliveryOptionSettings) {

            if (deliveryOptions == null || deliveryOptionSettings == null) {
                return;
            }

            if (!deliveryOptionSettings.ForwardingAddressEnabled) {
                deliveryOptions.ForwardingAddress = null;
                deliveryOptions.DeliverToMailboxAndForward = false;
            }

            if (!deliveryOptionSettings.RecipientsLimitsEnabled) {
                deliveryOptions.RecipientLimits = -1;
            }
        }

        /// <summary>
        /// ModerationEnabled is forced off only when all four approval sections are hidden; if any
        /// one is visible, the switch state is kept. Each section's own fields are cleared
        /// independently, and hidden notifications fall back to the never value.
        /// </summary>
        private static void FilterMessageApproval(ExchangeMessageModeration? messageModeration,
            ExchangeMessageApprovalSettingsDto? messageApprovalSettings) {

            if (messageModeration == null || messageApprovalSettings == null) {
                return;
            }

            if (!messageApprovalSettings.ModerationSwitchEnabled &&
                !messageApprovalSettings.ModeratorsEnabled &&
                !messageApprovalSettings.DoNotRequireMsgApprovalEnabled &&
                !messageApprovalSettings.NotificationsEnabled) {

                messageModeration.ModerationEnabled = false;
            }

            if (!messageApprovalSettings.ModeratorsEnabled) {
                messageModeration.ModeratedBy = null;
            }

            if (!messageApprovalSettings.DoNotRequireMsgApprovalEnabled) {
                messageModeration.BypassModerationFrom = null;
            }

            if (!messageApprovalSettings.NotificationsEnabled) {
                messageModeration.SendModerationNotificationType = ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SMNT_NEVER;
            }
        }

        /// <summary>
        /// Mailbox policies come from MailboxFeatures.Policies, and each policy reference is nulled
        /// independently.
        /// </summary>
        private void FilterMailboxPolicies(
            ExchangeMailboxPropertiesDto mailboxParameters) {

            var policiesSettings = readSettings.MailboxFeatures.Policies;
            if (!policiesSettings.SharingPolicyEnabled) {
                mailboxParameters.SharingPolicy = null;
            }

            if (!policiesSettings.RoleAssignmentPolicyEnabled) {
                mailboxParameters.RoleAssignmentPolicy = null;
            }

            if (!policiesSettings.RetentionPolicyEnabled) {
                mailboxParameters.RetentionPolicy = null;
            }

            if (!policiesSettings.AddressBookPolicyEnabled) {
                mailboxParameters.AddressBookPolicy = null;
            }
        }

        /// <summary>
        /// When calendar settings are hidden, the flags are set to false and automatic processing
        /// is set to None. The CalendarSettings object itself stays in place.
        /// </summary>
        private void FilterCalendarSettings(ExchangeMailboxCalendarSettings? calendarSettings) {
            if (calendarSettings == null) {
                return;
            }

            if (!readSettings.Calendar.Enabled) {
                calendarSettings.AddNewRequestsTentatively = false;
                calendarSettings.AutomateProcessing = ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM.None;
                calendarSettings.ProcessExternalMeetingMessages = false;
                calendarSettings.RemoveForwardedMeetingNotifications = false;
                calendarSettings.RemoveOldMeetingMessages = false;
            }
        }

        /// <summary>
        /// Hidden quotas are shown as "use database defaults": the defaults flag is set to true and
        /// the three explicit quotas are nulled. Hidden retention works the same way, with the days
        /// set to -1 and the until-backup flag set to false.
        /// </summary>
        private void FilterMailboxStorageQuotas(ExchangeMailboxStorageQuotas? storageQuotas) {
            if (storageQuotas == null) {
                return;
            }

            if (!readSettings.MailboxUsage.StorageQuotasEnabled) {
                storageQuotas.UseDatabaseQuotaDefaults = true;

                storageQuotas.IssueWarningQuota = null;
                storageQuotas.ProhibitSendQuota = null;
                storageQuotas.ProhibitSendReceiveQuota = null;
            }

            if (!readSettings.MailboxUsage.DeletedItemsRetentionEnabled) {
                storageQuotas.UseDatabaseRetentionDefaults = true;

                storageQuotas.RetainDeletedItemsFor = -1;
                storageQuotas.RetainDeletedItemsUntilBackup = false;
            }
        }

        /// <summary>
        /// A feature is nulled only when it is present and its read flag is off, so absent features
        /// stay absent and allowed ones are untouched. Returns the same object it received.
        /// </summary>
        private static ExchangeMailboxFeaturesDto? FilterExchangeFeatures(ExchangeMailboxFeaturesDto? features,
            ExchangeFeaturesSettingsDto featuresSettings) {

            if (features == null) {
                return null;
            }

            if (features.Owa != null && !featuresSettings.OutlookWebAppEnabled) {
                features.Owa = null;
            }

            if (features.ActiveSync != null && !featuresSettings.ExchangeActiveSyncEnabled) {
                features.ActiveSync = null;
            }

            if (features.OutlookApp != null && !featuresSettings.OwaForDevicesEnabled) {
                features.OutlookApp = null;
            }

            if (features.Um != null && !featuresSettings.UnifiedMessagingEnabled) {
                features.Um = null;
            }

            if (features.Mapi != null && !featuresSettings.MapiEnabled) {
                features.Mapi = null;
            }

            if (features.Pop3 != null && !featuresSettings.Pop3Enabled) {
                features.Pop3 = null;
            }

            if (features.Imap != null && !featuresSettings.ImapEnabled) {
                features.Imap = null;
            }

            if (features.Archive != null && !featuresSettings.ArchivingEnabled) {
                features.Archive = null;
            }

            if (features.RetentionHold != null && !featuresSettings.RetentionHoldEnabled) {
                features.RetentionHold = null;
            }

            if (features.LitigationHold != null && !featuresSettings.LitigationHoldEnabled) {
                features.LitigationHold = null;
            }

            return features;
        }

        /// <summary>
        /// On the write side, null means "not being changed". Any non-null value for a field whose
        /// write flag is off throws, even if the value equals what is already stored. The name
        /// passed to ThrowPropertyDenied is the client-facing property name shown in the error.
        /// </summary>
        private void EnsureCommonExchangePropertiesRestrictions(ExchangePropertiesDto props) {
            if (!writeSettings.General.AliasEnabled) {
                if (props.Alias != null) {
                    ThrowPropertyDenied("alias");
                }
            }

            if (!writeSettings.General.SimpleDisplayNameEnabled) {
                if (props.SimpleDisplayName != null) {
                    ThrowPropertyDenied("simpleDisplayName");
                }
            }

            if (!writeSettings.EmailAddresses.EmailAddressesEnabled) {
                if (props.EmailAddresses != null) {
                    ThrowPropertyDenied("emailAddresses");
                }
            }

            if (!writeSettings.EmailAddresses.AutoUpdateBasedOnPolicyEnabled) {
                if (props.EmailAddressPolicyEnabled != null) {
                    ThrowPropertyDenied("emailAddressPolicyEnabled");
                }
            }

            if (!writeSettings.General.HideFromExAddressListEnabled) {
                if (props.HiddenFromAddressList != null) {
                    ThrowPropertyDenied("hiddenFromExchangeAddressList");
                }
            }

            if (!writeSettings.General.CustomAttributesEnabled) {
                // Only a non-empty collection counts as a change. For a null collection, the
                // null-conditional Count gives null and null > 0 is false; for an empty one, 0 > 0
                // is false. Both pass.
                if (props.CustomAttributes?.Count > 0) {
                    ThrowCustomAttributesDenied();
                }
            }

            if (!writeSettings.MailTip.Enabled) {
                if (props.MailTip != null) {
                    ThrowPropertyDenied("mailTip");
                }
            }

            if (!writeSettings.Delegation.SendAsEnabled) {
                if (props.SendAs != null) {
                    ThrowPropertyDenied("sendAs");
                }
            }

            if (!writeSettings.Delegation.SendOnBehalfOfEnabled) {
                if (props.GrantSendOnBehalfTo != null) {
                    ThrowPropertyDenied("grantSendOnBehalfTo");
                }
            }

            // Picks the write-side mail-flow settings with the same per-kind rules as
            // FilterCommonExchangeProperties. For a resource mailbox, both stay null and the two
            // checks at the end return immediately.
            var mailFlow = props.MailFlowSettings;
            if (mailFlow != null) {

                ExchangeMessageSizeRestrictionsSettingsDto? mailFlowMsgSizeRestrictions = null;
                ExchangeMessageDeliveryRestrictionsSettingsDto? mailFlowMsgDeliveryRestrictions = null;
                if (props.AsMailbox != null) {
                    var mailboxMailFlow = writeSettings.MailboxFeatures.MailFlowSettings;
                    var deliveryOptions = mailboxMailFlow.DeliveryOptions;
                    // Delivery options are checked only on the mailbox path, against
                    // MailboxFeatures.MailFlowSettings.DeliveryOptions from writeSettings.
                    EnsureDeliveryOptions(mailFlow.DeliveryOptions, deliveryOptions);

                    mailFlowMsgSizeRestrictions = mailboxMailFlow.MessageSizeRestrictions;
                    mailFlowMsgDeliveryRestrictions = mailboxMailFlow.MessageDeliveryRestrictions;

                } else if (props.AsGroup != null) {
                    var messageApprovalSettings = writeSettings.MessageApproval;
                    // Moderation changes are checked only for groups, using the group-level
                    // MessageApproval write settings.
                    EnsureMessageApproval(mailFlow.MessageModeration, messageApprovalSettings);

                    mailFlowMsgSizeRestrictions = writeSettings.MailFlow.MessageSizeRestrictions;
                    mailFlowMsgDeliveryRestrictions = writeSettings.MessageDeliveryRestrictions;

                } else if (props.AsContact != null) {

                    mailFlowMsgSizeRestrictions = writeSettings.MailFlow.MessageSizeRestrictions;
                    mailFlowMsgDeliveryRestrictions = writeSettings.MailFlow.MessageDeliveryRestrictions;
                }

                // Runs after the branch with whichever write settings it chose; null settings make
                // both helpers return without checking.
                EnsureMessageSizeRestrictions(mailFlow.MessageSizeRestrictions, mailFlowMsgSizeRestrictions);
                EnsureMessageDeliveryRestrictions(mailFlow.MessageDeliveryRestrictions, mailFlowMsgDeliveryRestrictions);
            }
        }

        /// <summary>
        /// A contact's external address is governed by the same EmailAddressesEnabled write flag as
        /// the common email address list.
        /// </summary>
        private void EnsureContactExchangePropertiesRestrictions(ExchangeMailContactPropertiesDto props) {
            if (!writeSettings.EmailAddresses.EmailAddressesEnabled) {
                if (props.ExternalEmailAddress != null) {
                    ThrowPropertyDenied("externalEmailAddress");
                }
            }

            if (!writeSettings.General.MapiRichTextFormatEnabled) {
                if (props.UseMapiRichTextFormat != null) {
                    ThrowPropertyDenied("useMapiRichTextFormat");
                }
            }
        }

        /// <summary>
        /// Each group flag is denied on its own when set, and both report flags depend on the
        /// single SendDeliveryReportsEnabled setting.
        /// </summary>
        private void EnsureGroupExchangePropertiesRestrictions(ExchangeMailGroupPropertiesDto props) {
            if (!writeSettings.General.ExpansionServerEnabled) {
                if (props.ExpansionServer != null) {
                    ThrowPropertyDenied("expansionServer");
                }
            }

            if (!writeSettings.General.SendOofMsgToOriginatorEnabled) {
                if (props.SendOofMessageToOriginator != null) {
                    ThrowPropertyDenied("sendOofMessageToOriginator");
                }
            }

            if (!writeSettings.General.SendDeliveryReportsEnabled) {
                if (props.ReportToManager != null) {
                    ThrowPropertyDenied("reportToManager");
                }
            }

            if (!writeSettings.General.SendDeliveryReportsEnabled) {
                if (props.ReportToOriginator != null) {
                    ThrowPropertyDenied("reportToOriginator");
                }
            }
        }

        /// <summary>
        /// Checks every resource-mailbox field group against writeSettings in a fixed order and
        /// throws on the first non-null forbidden field. For example, with booking delegates and
        /// booking policies both off, a request setting ForwardRequestsToDelegates and
        /// AllowRecurringMeetings fails on forwardRequestsToDelegates.
        /// </summary>
        private void EnsureResourceMailboxExchangePropertiesRestrictions(ExchangeResourceMailboxPropertiesDto resourceMailboxParameters) {
            if (!writeSettings.General.AddressBookPolicyEnabled) {
                if (resourceMailboxParameters.AddressBookPolicy != null) {
                    ThrowPropertyDenied("addressBookPolicy");
                }
            }

            if (!writeSettings.General.CapacityEnabled) {
                if (resourceMailboxParameters.ResourceCapacity != null) {
                    ThrowPropertyDenied("resourceCapacity");
                }
            }

            if (!writeSettings.BookingDelegates.DelegatesEnabled) {
                if (resourceMailboxParameters.ResourceDelegates != null) {
                    ThrowPropertyDenied("resourceDelegates");
                }
                if (resourceMailboxParameters.ForwardRequestsToDelegates != null) {
                    ThrowPropertyDenied("forwardRequestsToDelegates");
                }
            }

            // With booking requests off, each of the five in-policy fields is denied separately,
            // so the error names the first one found in this order.
            if (!writeSettings.BookingDelegates.BookingRequestsEnabled) {
                if (resourceMailboxParameters.InPolicyRequestsProcessingMode != null) {
                    ThrowPropertyDenied("inPolicyRequestsProcessing");
                }
                if (resourceMailboxParameters.InPolicyBookFromMode != null) {
                    ThrowPropertyDenied("inPolicyBookFromMode");
                }
                if (resourceMailboxParameters.InPolicyBookFrom != null) {
                    ThrowPropertyDenied("inPolicyBookFrom");
                }
                if (resourceMailboxParameters.InPolicyRequestFromMode != null) {
                    ThrowPropertyDenied("inPolicyRequestFromMode");
                }
                if (resourceMailboxParameters.InPolicyRequestFrom != null) {
                    ThrowPropertyDenied("inPolicyRequestFrom");
                }
            }

            if (!writeSettings.BookingDelegates.OutOfPolicyRequestsEnabled) {
                if (resourceMailboxParameters.OutPolicyRequestFromMode != null) {
                    ThrowPropertyDenied("outPolicyRequestFromMode");
                }
                if (resourceMailboxParameters.OutPolicyRequestFrom != null) {
                    ThrowPropertyDenied("outPolicyRequestFrom");
                }
            }

            if (!writeSettings.BookingPolicies.Enabled) {
                if (resourceMailboxParameters.AllowRecurringMeetings != null) {
                    ThrowPropertyDenied("allowRecurringMeetings");
                }
                if (resourceMailboxParameters.ScheduleOnlyDuringWorkHours != null) {
                    ThrowPropertyDenied("scheduleOnlyDuringWorkHours");
                }
                if (resourceMailboxParameters.EnforceSchedulingHorizon != null) {
                    ThrowPropertyDenied("enforceSchedulingHorizon");
                }
                if (resourceMailboxParameters.BookingWindowInDays != null) {
                    ThrowPropertyDenied("bookingWindowInDays");
                }
                if (resourceMailboxParameters.MaximumDurationInMinutes != null) {
                    ThrowPropertyDenied("maximumDurationInMinutes");
                }
                if (resourceMailboxParameters.MeetingOrganizerReply != null) {
                    ThrowPropertyDenied("meetingOrganizerReply");
                }
                if (resourceMailboxParameters.SendOrganizerInfoOnRequestDeclined != null) {
                    ThrowPropertyDenied("sendOrganizerInfoOnRequestDeclined");
                }
            }

            // Calendar processing flags on resource mailboxes are checked one by one, unlike
            // ordinary mailboxes, where the whole CalendarSettings object is denied.
            if (!writeSettings.Calendar.Enabled) {
                if (resourceMailboxParameters.DeleteAttachments != null) {
                    ThrowPropertyDenied("deleteAttachments");
                }
                if (resourceMailboxParameters.DeleteComments != null) {
                    ThrowPropertyDenied("deleteComments");
                }
                if (resourceMailboxParameters.DeleteSubject != null) {
                    ThrowPropertyDenied("deleteSubject");
                }
                if (resourceMailboxParameters.DeleteNonCalendarItems != null) {
                    ThrowPropertyDenied("deleteNonCalendarItems");
                }
                if (resourceMailboxParameters.AddOrganizerToSubject != null) {
                    ThrowPropertyDenied("addOrganizerToSubject");
                }
                if (resourceMailboxParameters.RemovePrivateProperty != null) {
                    ThrowPropertyDenied("removePrivateProperty");
                }
                if (resourceMailboxParameters.TentativePendingApproval != null) {
                    ThrowPropertyDenied("TentativePendingApproval");
                }
            }

            if (!writeSettings.Delegation.FullAccessEnabled) {
                if (resourceMailboxParameters.FullAccess != null) {
                    ThrowPropertyDenied("fullAccessTrustees");
                }
            }
        }

        /// <summary>
        /// Storage quotas come first, then calendar, auto-reply, full access, members, policies and
        /// features; the first denied one decides the error.
        /// </summary>
        private void EnsureMailboxExchangePropertiesRestrictions(ExchangeMailboxPropertiesDto mailboxParameters) {
            // Only StorageQuotas is validated against MailboxUsage; usage info is not checked on
            // the write side.
            EnsureMailboxUsage(mailboxParameters.StorageQuotas, writeSettings.MailboxUsage);

            if (!writeSettings.Calendar.Enabled) {
                // Any non-null CalendarSettings object is rejected when calendar writing is off,
                // even if it carries no actual changes.
                if (mailboxParameters.CalendarSettings != null) {
                    ThrowPropertyDenied("calendarSettings");
                }
            }

            // Auto-reply writes are judged by the combined switch in EnsureAutomaticReplies, not
            // field by field.
            EnsureAutomaticReplies(mailboxParameters.AutoReply);

            if (!writeSettings.Delegation.FullAccessEnabled) {
                if (mailboxParameters.FullAccess != null) {
                    ThrowPropertyDenied("fullAccessTrustees");
                }
            }

            // Mailbox members are controlled only on the write side here; the read side exposes
            // Members.Enabled through IsMailboxMembersEnabled.
            if (!writeSettings.Members.Enabled) {
                if (mailboxParameters.MailboxMembers != null) {
                    ThrowPropertyDenied("mailboxMembers");
                }
            }

            var policiesSettings = writeSettings.MailboxFeatures.Policies;
            EnsureMailboxPolicies(mailboxParameters, policiesSettings);

            var featuresSettings = writeSettings.MailboxFeatures.Features;
            EnsureMailboxFeatures(mailboxParameters, featuresSettings);
        }

        /// <summary>
        /// Size limits use the DTO's ...ModificationEnabled flags rather than null checks, so a
        /// limits object can be present without counting as a change. Returns early when either
        /// argument is null.
        /// </summary>
        private static void EnsureMessageSizeRestrictions(ExchangeMessageSizeRestrictions? msgSizeRestrictions,
            ExchangeMessageSizeRestrictionsSettingsDto? msgSizeRestrictionsSettings) {
            if (msgSizeRestrictions == null || msgSizeRestrictionsSettings == null) {
                return;
            }

            if (!msgSizeRestrictionsSettings.MaxSendingMessageSizeEnabled) {
                if (msgSizeRestrictions.MaxSendSizeModificationEnabled) {
                    ThrowPropertyDenied("maxSendSize");
                }
            }
            if (!msgSizeRestrictionsSettings.MaxReceivingMessageSizeEnabled) {
                if (msgSizeRestrictions.MaxReceiveSizeModificationEnabled) {
                    ThrowPropertyDenied("maxReceiveSize");
                }
            }
        }

        private static void EnsureMessageDeliveryRestrictions(ExchangeMessageDeliveryRestrictions? msgDeliveryRestrictions,
            ExchangeMessageDeliveryRestrictionsSettingsDto? msgDeliveryRestrictionsSettings) {
            if (msgDeliveryRestrictions == null || msgDeliveryRestrictionsSettings == null) {
                return;
            }

            // One write flag, AcceptMessagesFromEnabled, guards both the sender-authentication
            // change and the accept-list change, and each is reported under its own name.
            if (!msgDeliveryRestrictionsSettings.AcceptMessagesFromEnabled) {
                if (msgDeliveryRestrictions.RequireSenderAuthenticationModificationEnabled) {
                    ThrowPropertyDenied("requireSenderAuthentication");
                }
                if (msgDeliveryRestrictions.AcceptMessagesOnlyFromModificationEnabled) {
                    ThrowPropertyDenied("acceptMessagesOnlyFrom");
                }
            }

            if (!msgDeliveryRestrictionsSettings.RejectMessagesFromEnabled) {
                if (msgDeliveryRestrictions.RejectMessagesFromModificationEnabled) {
                    ThrowPropertyDenied("rejectMessagesFrom");
                }
            }
        }

        /// <summary>
        /// Returns only when no delivery options were sent. Forwarding address and
        /// deliver-and-forward are denied separately under the same ForwardingAddressEnabled flag,
        /// so the error names whichever is set first.
        /// </summary>
        private static void EnsureDeliveryOptions(ExchangeDeliveryOptionsDto? deliveryOptions,
            ExchangeDeliveryOptionsSettingsDto? deliveryOptionSettings) {

            if (deliveryOptions == null) {
                return;
            }

            if (!deliveryOptionSettings.ForwardingAddressEnabled) {
                if (deliveryOptions.ForwardingAddress != null) {
                    ThrowPropertyDenied("forwardingAddress");
                }
                if (deliveryOptions.DeliverToMailboxAndForward != null) {
                    ThrowPropertyDenied("deliverToMailboxAndForward");
                }
            }

            if (!deliveryOptionSettings.RecipientsLimitsEnabled) {
                if (deliveryOptions.RecipientLimits != null) {
                    ThrowPropertyDenied("recipientLimits");
                }
            }
        }

        /// <summary>
        /// Each of the four policies is checked against its own flag, in the order sharing, address
        /// book, role assignment, retention.
        /// </summary>
        private static void EnsureMailboxPolicies(
            ExchangeMailboxPropertiesDto mailboxParameters,
            ExchangePoliciesSettingsDto policiesSettings) {

            if (!policiesSettings.SharingPolicyEnabled) {
                if (mailboxParameters.SharingPolicy != null) {
                    ThrowPropertyDenied("sharingPolicy");
                }
            }

            if (!policiesSettings.AddressBookPolicyEnabled) {
                if (mailboxParameters.AddressBookPolicy != null) {
                    ThrowPropertyDenied("addressBookPolicy");
                }
            }

            if (!policiesSettings.RoleAssignmentPolicyEnabled) {
                if (mailboxParameters.RoleAssignmentPolicy != null) {
                    ThrowPropertyDenied("roleAssignmentPolicy");
                }
            }

            if (!policiesSettings.RetentionPolicyEnabled) {
                if (mailboxParameters.RetentionPolicy != null) {
                    ThrowPropertyDenied("retentionPolicy");
                }
            }
        }

        /// <summary>
        /// A feature counts as a change when its sub-object is non-null. The error names the
        /// feature with a readable label through ThrowFeatureDenied rather than a property name.
        /// </summary>
        private static void EnsureMailboxFeatures(
            ExchangeMailboxPropertiesDto mailboxParameters,
            ExchangeFeaturesSettingsDto featuresSettings) {
            var features = mailboxParameters.Features;
            if (features == null) {
                return;
            }

            if (features.Owa != null && !featuresSettings.OutlookWebAppEnabled) {
                ThrowFeatureDenied("Outlook Web App");
            }

            if (features.ActiveSync != null && !featuresSettings.ExchangeActiveSyncEnabled) {
                ThrowFeatureDenied("Exchange ActiveSync");
            }

            if (features.OutlookApp != null && !featuresSettings.OwaForDevicesEnabled) {
                ThrowFeatureDenied("Owa for devices");
            }

            if (features.Um != null && !featuresSettings.UnifiedMessagingEnabled) {
                ThrowFeatureDenied("Unified Messaging");
            }

            if (features.Mapi != null && !featuresSettings.MapiEnabled) {
                ThrowFeatureDenied("MAPI");
            }

            if (features.Pop3 != null && !featuresSettings.Pop3Enabled) {
                ThrowFeatureDenied("POP3");
            }

            if (features.Imap != null && !featuresSettings.ImapEnabled) {
                ThrowFeatureDenied("IMAP");
            }

            if (features.Archive != null && !featuresSettings.ArchivingEnabled) {
                ThrowFeatureDenied("Archiving");
            }

            if (features.RetentionHold != null && !featuresSettings.RetentionHoldEnabled) {
                ThrowFeatureDenied("Retention Hold");
            }

            if (features.LitigationHold != null && !featuresSettings.LitigationHoldEnabled) {
                ThrowFeatureDenied("Litigation Hold");
            }
        }

        /// <summary>
        /// Returns when no moderation object was sent. Each approval section is checked through the
        /// DTO's ...ModificationEnabled flag. Unlike the read filter, the moderation switch here
        /// depends only on ModerationSwitchEnabled, not on all four sections.
        /// </summary>
        private static void EnsureMessageApproval(ExchangeMessageModeration? messageModeration, ExchangeMessageApprovalSettingsDto? messageApprovalSettings) {
            if (messageModeration == null) {
                return;
            }

            if (!messageApprovalSettings.ModeratorsEnabled) {
                if (messageModeration.ModeratedByModificationEnabled) {
                    ThrowPropertyDenied("moderatedBy");
                }
            }

            if (!messageApprovalSettings.DoNotRequireMsgApprovalEnabled) {
                if (messageModeration.BypassModerationFromModificationEnabled) {
                    ThrowPropertyDenied("bypassModerationFrom");
                }
            }

            if (!messageApprovalSettings.NotificationsEnabled) {
                if (messageModeration.SendModerationNotificationTypeModificationEnabled) {
                    ThrowPropertyDenied("sendModerationNotificationType");
                }
            }

            if (!messageApprovalSettings.ModerationSwitchEnabled) {
                if (messageModeration.ModerationEnabledModificationEnabled) {
                    ThrowPropertyDenied("moderationEnabled");
                }
            }
        }

        /// <summary>
        /// Quota and retention changes are detected by the DTO's ...ModificationEnabled flags. With
        /// StorageQuotasEnabled off, changing any one of the defaults flag or the three quotas
        /// throws.
        /// </summary>
        private static void EnsureMailboxUsage(ExchangeMailboxStorageQuotas? storageQuotas,
            ExchangeMailboxUsageSettingsDto mailboxUsageSettings) {
            if (storageQuotas == null) {
                return;
            }

            if (!mailboxUsageSettings.StorageQuotasEnabled) {
                if (storageQuotas.UseDatabaseQuotaDefaultsModificationEnabled) {
                    ThrowPropertyDenied("useDatabaseQuotaDefaults");
                }

                if (storageQuotas.IssueWarningQuotaModificationEnabled) {
                    ThrowPropertyDenied("issueWarningQuota");
                }

                if (storageQuotas.ProhibitSendQuotaModificationEnabled) {
                    ThrowPropertyDenied("prohibitSendQuota");
                }

                if (storageQuotas.ProhibitSendReceiveQuotaModificationEnabled) {
                    ThrowPropertyDenied("prohibitSendReceiveQuota");
                }
            }

            // Three retention changes are checked under DeletedItemsRetentionEnabled, each
            // reported under the name given in its call.
            if (!mailboxUsageSettings.DeletedItemsRetentionEnabled) {
                if (storageQuotas.UseDatabaseRetentionDefaultsModificationEnabled) {
                    ThrowPropertyDenied("useDatabaseRetentionDefaults");
                }

                if (storageQuotas.DeletedItemRetentionModificationEnabled) {
                    ThrowPropertyDenied("retainDeletedItemsUntilBackup");
                }

                if (storageQuotas.RetainDeletedItemsForModificationEnabled) {
                    ThrowPropertyDenied("retainDeletedItemsFor");
                }
            }
        }

        /// <summary>
        /// Rejects the whole auto-reply object only when all seven write sections are off. If any
        /// one is on, every auto-reply change passes without per-field checks. The read filter
        /// looks at four of these flags, not seven.
        /// </summary>
        private void EnsureAutomaticReplies(ExchangeAutoReplyValueDto? autoReplyConfiguration) {
            if (autoReplyConfiguration == null) {
                return;
            }

            var automaticRepliesSettings = writeSettings.AutomaticReplies;
            if (!automaticRepliesSettings.AutomaticRepliesSwitchEnabled &&
                !automaticRepliesSettings.TimePeriodEnabled &&
                !automaticRepliesSettings.InsideMyOrganizationEnabled &&
                !automaticRepliesSettings.OutsideMyOrganizationEnabled &&
                !automaticRepliesSettings.BlockCalendarEnabled &&
                !automaticRepliesSettings.AutoDeclineNewInvitationsEnabled &&
                !automaticRepliesSettings.DeclineAllMeetingsEnabled) {

                ThrowPropertyDenied("autoReplyState");
            }
        }

        /// <summary>
        /// Formats the localized template with the current culture, puts the property name into it,
        /// and throws with status MethodNotAllowed (405). Declared void but never returns normally,
        /// so callers' following checks run only when nothing was denied.
        /// </summary>
        private static void ThrowPropertyDenied(string propertyName) {
            string message = string.Format(
              CultureInfo.CurrentCulture, Strings.PropertyModificationNotAllowedTemplate, propertyName);

            throw new WebApiException(message, HttpStatusCode.MethodNotAllowed);
        }

        /// <summary>
        /// Same 405 response as ThrowPropertyDenied, but uses the feature template and a readable
        /// feature label.
        /// </summary>
        private static void ThrowFeatureDenied(string featureName) {
            string message = string.Format(CultureInfo.CurrentCulture,
              Strings.ExchangeFeatureModificationNotAllowedTemplate, featureName);
            throw new WebApiException(message, HttpStatusCode.MethodNotAllowed);
        }

        /// <summary>
        /// Uses a fixed localized message with no placeholder, since custom attributes are denied
        /// as a whole collection.
        /// </summary>
        private static void ThrowCustomAttributesDenied() {
            string message = Strings.CustomAttributesModificationNotAllowed;
            throw new WebApiException(message, HttpStatusCode.MethodNotAllowed);
        }

        /// <summary>
        /// The references are readonly, but the objects change through MergeWith in MergeAllowRead
        /// and MergeAllowWrite. Until a merge happens, every check sees CreateDefault's values.
        /// Keeping separate instances lets read and write permissions differ per field.
        /// </summary>
        private readonly ExchangePropertiesSettingsDto readSettings = ExchangePropertiesSettingsDto.CreateDefault();
        private readonly ExchangePropertiesSettingsDto writeSettings = ExchangePropertiesSettingsDto.CreateDefault();

        /// <summary>
        /// A separate restrictor for mailbox storages, exposed through MailboxStorages and switched
        /// to allowed by either merge when archiving is enabled.
        /// </summary>
        private readonly ConfigurationRestrictorOperation mailboxStorages = new ConfigurationRestrictorOperation();
    }
}
