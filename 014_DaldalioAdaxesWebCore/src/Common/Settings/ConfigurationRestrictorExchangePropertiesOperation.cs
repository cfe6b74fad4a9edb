/*
 * Hides and guards Exchange recipient properties according to two permission sets: read settings
 * decide what a caller may see, and write settings decide what a caller may change. Both sets
 * start from ExchangePropertiesSettingsDto.CreateDefault() and are widened through MergeAllowRead
 * and MergeAllowWrite, so those merges must run before any filtering or checking. The Filter
 * methods change an outgoing DTO in place, replacing each hidden value with null, false, -1, a
 * default enum or an empty value DTO. The Ensure methods inspect an incoming DTO and throw a
 * WebApiException with HTTP 405 at the first property the write settings forbid. Both paths apply
 * common rules first, then dispatch on whichever of AsMailbox, AsContact, AsGroup or AsResource is
 * set.
 */
using System.Globalization;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply;
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.Common.Settings;

/// <summary>
/// Allows to manage access rights to Exchange properties depending on AD administrator role and path config value.
/// </summary>
public class ConfigurationRestrictorExchangePropertiesOperation : ConfigurationRestrictorOperation, IConfigurationRestrictorExchangePropertiesOperation
{
    /// <inheritdoc/>
    public void FilterExchangeProperties(ExchangePropertiesDto? props)
    {
        // A null DTO has nothing to hide, so the call is a no-op rather than an error.
        if (props is null)
        {
            return;
        }

        // Common rules run for every recipient kind before the kind-specific pass, and they read
        // the As* members themselves to choose which mail-flow settings apply.
        FilterCommonExchangeProperties(props);

        // The else-if chain means only the first non-null kind, tested in the order mailbox,
        // contact, group, resource, gets kind-specific filtering. If both AsMailbox and AsGroup
        // are set, only mailbox rules run here.
        if (props.AsMailbox is not null)
        {
            FilterMailboxExchangeProperties(props.AsMailbox);
        }
        else if (props.AsContact is not null)
        {
            FilterContactExchangeProperties(props.AsContact);
        }
        else if (props.AsGroup is not null)
        {
            FilterGroupExchangeProperties(props.AsGroup);
        }
        else if (props.AsResource is not null)
        {
            FilterResourceMailboxExchangeProperties(props.AsResource);
        }
    }

    /// <inheritdoc/>
    public void FilterMailboxUsageInfo(ExchangeMailboxUsageInfo? usageInfo)
    {
        // Also called from FilterMailboxExchangeProperties with a possibly null UsageInfo, so the
        // null guard covers mailboxes that carry no usage data.
        if (usageInfo is null)
        {
            return;
        }

        // Hidden usage data is blanked in two ways: the quota references become null, and the
        // numeric Size and TotalItemCount become 0.
        if (readSettings.MailboxUsage.UsageInfoEnabled == false)
        {
            usageInfo.ProhibitSendQuota = null;
            usageInfo.IssueWarningQuota = null;
            usageInfo.Size = 0;
            usageInfo.TotalItemCount = 0;
        }

        if (readSettings.MailboxUsage.LastLogonEnabled == false)
        {
            // DateTime.MinValue is the value left in LastLogonDate when last-logon visibility is
            // off, because this code does not null it.
            usageInfo.LastLogonDate = DateTime.MinValue;
        }
    }

    /// <inheritdoc/>
    public void FilterAutoReplyConfiguration(ExchangeAutoReplyValueDto? autoReplyConfiguration)
    {
        // Each of the four auto-reply parts below is checked on its own, so any mix of them can be
        // hidden.
        if (autoReplyConfiguration is null)
        {
            return;
        }

        if (readSettings.AutomaticReplies.AutomaticRepliesSwitchEnabled == false)
        {
            // With the switch hidden, the reply always reports as disabled, whatever state the
            // mailbox holds.
            autoReplyConfiguration.Enabled = false;
        }

        if (!readSettings.AutomaticReplies.TimePeriodEnabled)
        {
            // Replacing Schedule with a freshly constructed DTO drops any period the mailbox had.
            // The same replacement pattern is used for the internal and external messages below.
            autoReplyConfiguration.Schedule = new ExchangeAutoReplyScheduleSettingsDto();
        }

        if (!readSettings.AutomaticReplies.InsideMyOrganizationEnabled)
        {
            autoReplyConfiguration.Internal = new ExchangeAutoReplyInternalMessageDto();
        }

        if (!readSettings.AutomaticReplies.OutsideMyOrganizationEnabled)
        {
            autoReplyConfiguration.External = new ExchangeAutoReplyExternalMessageDto();
        }
    }

    /// <inheritdoc/>
    public bool IsSendAsEnabled()
        => readSettings.Delegation.SendAsEnabled;

    /// <inheritdoc/>
    public bool IsCalendarPermissionEnabled()
        => readSettings.CalendarPermissions.Enabled;

    /// <inheritdoc/>
    public bool IsFullAccessEnabled()
        => readSettings.Delegation.FullAccessEnabled;

    /// <inheritdoc/>
    public bool IsMailboxMembersEnabled() => readSettings.Members.Enabled;

    /// <inheritdoc/>
    public void EnsureExchangePropertiesRestrictions(ExchangePropertiesDto props)
    {
        // Unlike the Filter path, a null DTO here is treated as a caller error and raises
        // ArgumentNullException.
        ArgumentNullException.ThrowIfNull(props);

        // Check common properties
        EnsureCommonExchangePropertiesRestrictions(props);

        // Same dispatch order as FilterExchangeProperties: only the first non-null kind is
        // validated. Each check throws on its first failure, so later properties are not examined.
        if (props.AsMailbox is not null)
        {
            EnsureMailboxExchangePropertiesRestrictions(props.AsMailbox);
        }
        else if (props.AsContact is not null)
        {
            EnsureContactExchangePropertiesRestrictions(props.AsContact);
        }
        else if (props.AsGroup is not null)
        {
            EnsureGroupExchangePropertiesRestrictions(props.AsGroup);
        }
        else if (props.AsResource is not null)
        {
            EnsureResourceMailboxExchangePropertiesRestrictions(props.AsResource);
        }
    }

    /// <inheritdoc/>
    public IConfigurationRestrictorOperation MailboxStorages => mailboxStorages;

    /// <inheritdoc/>
    public bool IsMobileDevicesEnabled()
    {
        // Like the other Is*Enabled members, this answers from the read settings, not the write
        // settings.
        return readSettings.MailboxFeatures.Features.MobileDevicesEnabled;
    }

    /// <summary>
    /// Merges a granted read permission set into readSettings, then marks this operation allowed
    /// through the inherited SetIsAllowed.
    /// </summary>
    internal void MergeAllowRead(ExchangePropertiesSettingsDto settings)
    {
        readSettings.MergeWith(settings);

        // The archiving flag of the incoming settings, not of the merged result, decides whether
        // mailboxStorages is marked allowed. Nothing in this class clears that mark afterwards.
        if (settings.MailboxFeatures.Features.ArchivingEnabled)
        {
            mailboxStorages.SetIsAllowed();
        }

        SetIsAllowed();
    }

    /// <summary>
    /// Write counterpart of MergeAllowRead. It updates the same mailboxStorages instance, so
    /// archiving granted by either a read or a write merge marks mailbox storages allowed.
    /// </summary>
    internal void MergeAllowWrite(ExchangePropertiesSettingsDto settings)
    {
        writeSettings.MergeWith(settings);

        if (settings.MailboxFeatures.Features.ArchivingEnabled)
        {
            mailboxStorages.SetIsAllowed();
        }

        SetIsAllowed();
    }

    /// <summary>
    /// Read and write settings are separate instances, so merging one never changes the other.
    /// </summary>
    private readonly ExchangePropertiesSettingsDto readSettings = ExchangePropertiesSettingsDto.CreateDefault();
    private readonly ExchangePropertiesSettingsDto writeSettings = ExchangePropertiesSettingsDto.CreateDefault();
    /// <summary>
    /// A separate operation exposed through MailboxStorages. It is only touched by the archiving
    /// check in the two Merge methods.
    /// </summary>
    private readonly ConfigurationRestrictorOperation mailboxStorages = new();

    /// <summary>
    /// Hidden values are replaced according to their kind: references become null, flags become
    /// false, custom attributes are cleared, and send-as and send-on-behalf become empty value
    /// DTOs.
    /// </summary>
    private void FilterCommonExchangeProperties(ExchangePropertiesDto props)
    {
        if (readSettings.General.AliasEnabled == false)
        {
            props.Alias = null;
        }

        if (readSettings.General.SimpleDisplayNameEnabled == false)
        {
            props.SimpleDisplayName = null;
        }

        if (readSettings.EmailAddresses.EmailAddressesEnabled == false)
        {
            props.EmailAddresses = null;
        }

        if (!readSettings.EmailAddresses.AutoUpdateBasedOnPolicyEnabled)
        {
            // Forcing false reports address-policy auto-update as off, rather than dropping the
            // property.
            props.EmailAddressPolicyEnabled = false;
        }

        if (!readSettings.General.HideFromExAddressListEnabled)
        {
            props.HiddenFromAddressList = false;
        }

        if (!readSettings.General.CustomAttributesEnabled)
        {
            // Clear keeps the existing collection instance; the null-conditional makes a missing
            // collection a no-op.
            props.CustomAttributes?.Clear();
        }

        if (!readSettings.MailTip.Enabled)
        {
            props.MailTip = null;
        }

        // Goes through IsSendAsEnabled, which reads the same readSettings.Delegation flag as the
        // send-on-behalf check below.
        if (!IsSendAsEnabled())
        {
            props.SendAs = new ExchangeDirectoryObjectsValueDto();
        }

        if (!readSettings.Delegation.SendOnBehalfOfEnabled)
        {
            props.GrantSendOnBehalfTo = new ExchangeDirectoryObjectsValueDto();
        }

        // Mail-flow filtering only runs when the DTO carries mail-flow settings.
        if (props.MailFlowSettings is { } mailFlowSettings)
        {
            // Both settings stay null for resource mailboxes, or when no kind is set. The two
            // helpers called at the end then return early, leaving size and delivery restrictions
            // unfiltered.
            ExchangeMessageSizeRestrictionsSettingsDto? messageSizeRestrictions = null;
            ExchangeMessageDeliveryRestrictionsSettingsDto? messageDeliveryRestrictions = null;

            // The three recipient kinds take their rules from different sections. Mailboxes use
            // MailboxFeatures.MailFlowSettings. Groups use MessageApproval, MailFlow size limits
            // and the top-level MessageDeliveryRestrictions. Contacts use MailFlow for both.
            if (props.AsMailbox is not null)
            {
                var mailFlowSettingsDto = readSettings.MailboxFeatures.MailFlowSettings;
                var deliveryOptions = mailFlowSettingsDto.DeliveryOptions;
                // Delivery options such as forwarding and recipient limits apply only to mailboxes
                // in this method.
                FilterDeliveryOptions(mailFlowSettings.DeliveryOptions, deliveryOptions);

                messageSizeRestrictions = mailFlowSettingsDto.MessageSizeRestrictions;
                messageDeliveryRestrictions = mailFlowSettingsDto.MessageDeliveryRestrictions;
            }
            else if (props.AsGroup is not null)
            {
                var messageApprovalSettings = readSettings.MessageApproval;
                // Message moderation is filtered only for groups.
                FilterMessageApproval(mailFlowSettings.MessageModeration, messageApprovalSettings);

                messageSizeRestrictions = readSettings.MailFlow.MessageSizeRestrictions;
                messageDeliveryRestrictions = readSettings.MessageDeliveryRestrictions;
            }
            else if (props.AsContact is not null)
            {
                messageSizeRestrictions = readSettings.MailFlow.MessageSizeRestrictions;
                messageDeliveryRestrictions = readSettings.MailFlow.MessageDeliveryRestrictions;
            }

            // Runs once after the branch, using whichever section was chosen above. For example, a
            // contact gets MailFlow.MessageSizeRestrictions.
            FilterMessageSizeRestrictions(mailFlowSettings.MessageSizeRestrictions, messageSizeRestrictions);
            FilterMessageDeliveryRestrictions(mailFlowSettings.MessageDeliveryRestrictions, messageDeliveryRestrictions);
        }
    }

    /// <summary>
    /// Contacts reuse the common EmailAddressesEnabled flag for their external address.
    /// </summary>
    private void FilterContactExchangeProperties(ExchangeMailContactPropertiesDto contactParameters)
    {
        if (readSettings.EmailAddresses.EmailAddressesEnabled == false)
        {
            contactParameters.ExternalEmailAddress = null;
        }

        if (!readSettings.General.MapiRichTextFormatEnabled)
        {
            // A hidden rich-text setting is reset to UseDefaultSettings instead of null, so the
            // DTO still carries a valid enum value.
            contactParameters.UseMapiRichTextFormat = UseMapiRichTextFormatType.UseDefaultSettings;
        }
    }

    private void FilterGroupExchangeProperties(ExchangeMailGroupPropertiesDto groupParameters)
    {
        if (readSettings.General.ExpansionServerEnabled == false)
        {
            groupParameters.ExpansionServer = null;
        }

        if (!readSettings.General.SendOofMsgToOriginatorEnabled)
        {
            groupParameters.SendOofMessageToOriginator = false;
        }

        // A single delivery-reports flag hides both reporting targets at once.
        if (!readSettings.General.SendDeliveryReportsEnabled)
        {
            groupParameters.ReportToManager = false;
            groupParameters.ReportToOriginator = false;
        }
    }

    /// <summary>
    /// Each block below resets one related group of resource fields to null, false, -1 or an empty
    /// DTO when its read flag is off.
    /// </summary>
    private void FilterResourceMailboxExchangeProperties(ExchangeResourceMailboxPropertiesDto resourceMailboxParameters)
    {
        if (readSettings.General.AddressBookPolicyEnabled == false)
        {
            resourceMailboxParameters.AddressBookPolicy = null;
        }

        if (!readSettings.General.MailboxDatabaseEnabled)
        {
            resourceMailboxParameters.StorageDatabase = null;
        }

        if (!readSettings.General.CapacityEnabled)
        {
            // -1 is the value capacity takes when hidden, as this field is not nulled.
            resourceMailboxParameters.ResourceCapacity = -1;
        }

        if (!readSettings.BookingDelegates.DelegatesEnabled)
        {
            // Delegates and forwarding to them are hidden together under the same flag.
            resourceMailboxParameters.ResourceDelegates = null;
            resourceMailboxParameters.ForwardRequestsToDelegates = false;
        }

        if (!readSettings.BookingDelegates.BookingRequestsEnabled)
        {
            resourceMailboxParameters.InPolicyRequests = new ExchangeBookingRequestsValueDto();
        }

        if (!readSettings.BookingDelegates.OutOfPolicyRequestsEnabled)
        {
            resourceMailboxParameters.OutPolicyRequests = new ExchangeRequestersValueDto();
        }

        // Every booking-policy field is reset together, so they cannot be partly visible.
        if (!readSettings.BookingPolicies.Enabled)
        {
            resourceMailboxParameters.AllowRecurringMeetings = false;
            resourceMailboxParameters.ScheduleOnlyDuringWorkHours = false;
            resourceMailboxParameters.EnforceSchedulingHorizon = false;
            resourceMailboxParameters.BookingWindowInDays = null;
            resourceMailboxParameters.MaximumDurationInMinutes = null;
            resourceMailboxParameters.MeetingOrganizerReply = null;
            resourceMailboxParameters.SendOrganizerInfoOnRequestDeclined = false;
        }

        // Resource mailboxes reset their calendar-processing flags here, while user mailboxes do
        // it in FilterCalendarSettings.
        if (!readSettings.Calendar.Enabled)
        {
            resourceMailboxParameters.DeleteAttachments = false;
            resourceMailboxParameters.DeleteComments = false;
            resourceMailboxParameters.DeleteSubject = false;
            resourceMailboxParameters.DeleteNonCalendarItems = false;
            resourceMailboxParameters.AddOrganizerToSubject = false;
            resourceMailboxParameters.RemovePrivateProperty = false;
            resourceMailboxParameters.TentativePendingApproval = false;
        }

        if (!readSettings.Delegation.FullAccessEnabled)
        {
            resourceMailboxParameters.FullAccess = null;
        }
    }

    /// <summary>
    /// Calls one helper per sub-object. Each helper returns early when its part is null, so a
    /// partly populated mailbox DTO is handled without extra checks here.
    /// </summary>
    private void FilterMailboxExchangeProperties(ExchangeMailboxPropertiesDto mailboxParameters)
    {
        if (readSettings.General.MailboxDatabaseEnabled == false)
        {
            mailboxParameters.StorageDatabase = null;
        }

        FilterCalendarSettings(mailboxParameters.CalendarSettings);
        // Both public helpers are reused here, so the usage and auto-reply rules are the same
        // whether the data arrives alone or inside a mailbox DTO.
        FilterMailboxUsageInfo(mailboxParameters.UsageInfo);
        FilterMailboxStorageQuotas(mailboxParameters.StorageQuotas);
        FilterDeletedRetention(mailboxParameters.DeletedRetention);
        FilterAutoReplyConfiguration(mailboxParameters.AutoReply);
        FilterMailboxPolicies(mailboxParameters);

        if (!readSettings.Delegation.FullAccessEnabled)
        {
            mailboxParameters.FullAccess = null;
        }

        var features = readSettings.MailboxFeatures.Features;
        // The helper returns the same instance with disabled features nulled, or null when
        // Features was null. Assigning it back keeps the DTO consistent.
        mailboxParameters.Features = FilterExchangeFeatures(mailboxParameters.Features, features);
    }

    /// <summary>
    /// Static helpers receive their settings section as a parameter because the caller picks the
    /// section by recipient kind. A null on either side means there is nothing to apply.
    /// </summary>
    private static void FilterMessageSizeRestrictions(
        ExchangeMessageSizeRestrictions? messageSizeRestrictions,
        ExchangeMessageSizeRestrictionsSettingsDto? messageSizeRestrictionsSettings)
    {
        if (messageSizeRestrictions is null || messageSizeRestrictionsSettings is null)
        {
            return;
        }

        // Send and receive limits are hidden independently.
        if (!messageSizeRestrictionsSettings.MaxSendingMessageSizeEnabled)
        {
            messageSizeRestrictions.MaxSendSize = null;
        }

        if (!messageSizeRestrictionsSettings.MaxReceivingMessageSizeEnabled)
        {
            messageSizeRestrictions.MaxReceiveSize = null;
        }
    }

    private static void FilterMessageDeliveryRestrictions(
        ExchangeMessageDeliveryRestrictions? messageDeliveryRestrictions,
        ExchangeMessageDeliveryRestrictionsSettingsDto? messageDeliveryRestrictionsSettings)
    {
        if (messageDeliveryRestrictions is null || messageDeliveryRestrictionsSettings is null)
        {
            return;
        }

        if (!messageDeliveryRestrictionsSettings.AcceptMessagesFromEnabled)
        {
            // Hidden sender lists become empty value DTOs rather than null.
            messageDeliveryRestrictions.AcceptFrom = new ExchangeAcceptFromValueDto();
        }

        if (!messageDeliveryRestrictionsSettings.RejectMessagesFromEnabled)
        {
            messageDeliveryRestrictions.RejectFrom = new ExchangeDirectoryObjectsValueDto();
        }
    }

    private static void FilterDeliveryOptions(
        ExchangeDeliveryOptionsDto? deliveryOptions,
        ExchangeDeliveryOptionsSettingsDto? deliveryOptionSettings)
    {
        if (deliveryOptions is null || deliveryOptionSettings is null)
        {
            return;
        }

        // The settings are optional here: a missing delivery-options section leaves forwarding and
        // limits untouched.
        if (!deliveryOptionSettings.ForwardingAddressEnabled)
        {
            // ForwardTo is set to a wrapper that holds null, not to a null wrapper.
            deliveryOptions.ForwardTo = new NullableValueDto<ExchangeForwardToDto>(null);
        }

        if (!deliveryOptionSettings.RecipientsLimitsEnabled)
        {
            // -1 is the value recipient limits take when hidden.
            deliveryOptions.RecipientLimits = -1;
        }
    }

    private static void FilterMessageApproval(
        ExchangeMessageModerationDto? messageModeration,
        ExchangeMessageApprovalSettingsDto? messageApprovalSettings)
    {
        if (messageModeration is null || messageApprovalSettings is null)
        {
            return;
        }

        // Moderation is only reported as off when all four approval flags are disabled. For
        // example, with ModeratorsEnabled true and the rest false, ModerationEnabled is left as
        // is, but BypassModerationFrom is still emptied and the notification type is still reset
        // below.
        if (!messageApprovalSettings.ModerationSwitchEnabled
            && !messageApprovalSettings.ModeratorsEnabled
            && !messageApprovalSettings.DoNotRequireMsgApprovalEnabled
            && !messageApprovalSettings.NotificationsEnabled)
        {
            messageModeration.ModerationEnabled = false;
        }

        if (!messageApprovalSettings.ModeratorsEnabled)
        {
            messageModeration.ModeratedBy = new ExchangeDirectoryObjectsValueDto();
        }

        if (!messageApprovalSettings.DoNotRequireMsgApprovalEnabled)
        {
            messageModeration.BypassModerationFrom = new ExchangeDirectoryObjectsValueDto();
        }

        if (!messageApprovalSettings.NotificationsEnabled)
        {
            // A hidden notification setting is reported as the ALWAYS enum value.
            messageModeration.SendModerationNotificationType =
                ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM.ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ALWAYS;
        }
    }

    /// <summary>
    /// Mailbox policies come from MailboxFeatures.Policies. Resource mailboxes use
    /// General.AddressBookPolicyEnabled instead.
    /// </summary>
    private void FilterMailboxPolicies(ExchangeMailboxPropertiesDto mailboxParameters)
    {
        var policiesSettings = readSettings.MailboxFeatures.Policies;
        if (policiesSettings.SharingPolicyEnabled == false)
        {
            mailboxParameters.SharingPolicy = null;
        }

        if (policiesSettings.RoleAssignmentPolicyEnabled == false)
        {
            mailboxParameters.RoleAssignmentPolicy = null;
        }

        if (policiesSettings.RetentionPolicyEnabled == false)
        {
            mailboxParameters.RetentionPolicy = null;
        }

        if (policiesSettings.AddressBookPolicyEnabled == false)
        {
            mailboxParameters.AddressBookPolicy = null;
        }
    }

    private void FilterCalendarSettings(ExchangeMailboxCalendarSettings? calendarSettings)
    {
        if (calendarSettings is null)
        {
            return;
        }

        // All five calendar-processing values are reset together under one flag.
        if (!readSettings.Calendar.Enabled)
        {
            calendarSettings.AddNewRequestsTentatively = false;
            // AutomateProcessing is reset to none when calendar settings are hidden.
            calendarSettings.AutomateProcessing = ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM.ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_NONE;
            calendarSettings.ProcessExternalMeetingMessages = false;
            calendarSettings.RemoveForwardedMeetingNotifications = false;
            calendarSettings.RemoveOldMeetingMessages = false;
        }
    }

    private void FilterMailboxStorageQuotas(ExchangeStorageQuotasDto? storageQuotas)
    {
        if (storageQuotas is null)
        {
            return;
        }

        // Hidden quotas are shown as database defaults: the flag is set to true and all three
        // limits become null.
        if (!readSettings.MailboxUsage.StorageQuotasEnabled)
        {
            storageQuotas.UseDatabaseDefaults = true;
            storageQuotas.IssueWarning = null;
            storageQuotas.ProhibitSend = null;
            storageQuotas.ProhibitSendReceive = null;
        }
    }

    private void FilterDeletedRetention(ExchangeDeletedRetentionDto? value)
    {
        if (value is null)
        {
            return;
        }

        // Hidden retention is shown as database defaults, with RetainFor at -1 and
        // RetainUntilBackup false.
        if (!readSettings.MailboxUsage.DeletedItemsRetentionEnabled)
        {
            value.UseDatabaseDefaults = true;
            value.RetainFor = -1;
            value.RetainUntilBackup = false;
        }
    }

    /// <summary>
    /// Each feature is nulled only when it is present and its flag is false; absent features stay
    /// null. The input instance is changed in place and returned.
    /// </summary>
    private static ExchangeMailboxFeaturesDto? FilterExchangeFeatures(
        ExchangeMailboxFeaturesDto? features,
        ExchangeFeaturesSettingsDto featuresSettings)
    {
        if (features is null)
        {
            return null;
        }

        if (features.Owa is not null && featuresSettings.OutlookWebAppEnabled == false)
        {
            features.Owa = null;
        }

        if (features.ActiveSync is not null && featuresSettings.ExchangeActiveSyncEnabled == false)
        {
            features.ActiveSync = null;
        }

        if (features.OutlookApp is not null && featuresSettings.OwaForDevicesEnabled == false)
        {
            features.OutlookApp = null;
        }

        if (features.Um is not null && featuresSettings.UnifiedMessagingEnabled == false)
        {
            features.Um = null;
        }

        if (features.Mapi is not null && featuresSettings.MapiEnabled == false)
        {
            features.Mapi = null;
        }

        if (features.Pop3 is not null && featuresSettings.Pop3Enabled == false)
        {
            features.Pop3 = null;
        }

        if (features.Imap is not null && featuresSettings.ImapEnabled == false)
        {
            features.Imap = null;
        }

        if (features.Archive is not null && featuresSettings.ArchivingEnabled == false)
        {
            features.Archive = null;
        }

        if (features.RetentionHold is not null && featuresSettings.RetentionHoldEnabled == false)
        {
            features.RetentionHold = null;
        }

        if (features.LitigationHold is not null && featuresSettings.LitigationHoldEnabled == false)
        {
            features.LitigationHold = null;
        }

        return features;
    }

    /// <summary>
    /// Write checks are presence-based: a property counts as a change request when it is non-null
    /// or HasValue. Sending Alias while AliasEnabled is false throws even if the value equals the
    /// current one.
    /// </summary>
    private void EnsureCommonExchangePropertiesRestrictions(ExchangePropertiesDto props)
    {
        if (writeSettings.General.AliasEnabled == false
            && props.Alias is not null)
        {
            ThrowPropertyDenied("alias");
        }

        if (writeSettings.General.SimpleDisplayNameEnabled == false
            && props.SimpleDisplayName is not null)
        {
            ThrowPropertyDenied("simpleDisplayName");
        }

        if (writeSettings.EmailAddresses.EmailAddressesEnabled == false
            && props.EmailAddresses is not null)
        {
            ThrowPropertyDenied("emailAddresses");
        }

        if (!writeSettings.EmailAddresses.AutoUpdateBasedOnPolicyEnabled
            && props.EmailAddressPolicyEnabled.HasValue)
        {
            ThrowPropertyDenied("emailAddressPolicyEnabled");
        }

        if (!writeSettings.General.HideFromExAddressListEnabled
            && props.HiddenFromAddressList.HasValue)
        {
            ThrowPropertyDenied("hiddenFromExchangeAddressList");
        }

        // An empty or null custom-attribute collection passes, because a null Count makes the
        // comparison false. Only a collection with at least one entry is rejected.
        if (!writeSettings.General.CustomAttributesEnabled
            && props.CustomAttributes?.Count > 0)
        {
            ThrowCustomAttributesDenied();
        }

        if (!writeSettings.MailTip.Enabled
            && props.MailTip is not null)
        {
            ThrowPropertyDenied("mailTip");
        }

        // SendAs is checked against writeSettings directly, while the Filter path reads
        // IsSendAsEnabled from readSettings.
        if (!writeSettings.Delegation.SendAsEnabled && props.SendAs is not null)
        {
            ThrowPropertyDenied("sendAs");
        }

        if (!writeSettings.Delegation.SendOnBehalfOfEnabled && props.GrantSendOnBehalfTo is not null)
        {
            ThrowPropertyDenied("grantSendOnBehalfTo");
        }

        // Chooses the settings sections the same way FilterCommonExchangeProperties does, but from
        // writeSettings. Resource mailboxes leave both null, so the size and delivery checks
        // return early.
        if (props.MailFlowSettings is { } mailFlowSettings)
        {
            ExchangeMessageSizeRestrictionsSettingsDto? messageSizeRestrictions = null;
            ExchangeMessageDeliveryRestrictionsSettingsDto? messageDeliveryRestrictions = null;

            if (props.AsMailbox is not null)
            {
                var mailboxSettings = writeSettings.MailboxFeatures.MailFlowSettings;
                var deliveryOptions = mailboxSettings.DeliveryOptions;
                EnsureDeliveryOptions(mailFlowSettings.DeliveryOptions, deliveryOptions);

                messageSizeRestrictions = mailboxSettings.MessageSizeRestrictions;
                messageDeliveryRestrictions = mailboxSettings.MessageDeliveryRestrictions;
            }
            else if (props.AsGroup is not null)
            {
                var messageApprovalSettings = writeSettings.MessageApproval;
                EnsureMessageApproval(mailFlowSettings.MessageModeration, messageApprovalSettings);

                messageSizeRestrictions = writeSettings.MailFlow.MessageSizeRestrictions;
                messageDeliveryRestrictions = writeSettings.MessageDeliveryRestrictions;
            }
            else if (props.AsContact is not null)
            {
                messageSizeRestrictions = writeSettings.MailFlow.MessageSizeRestrictions;
                messageDeliveryRestrictions = writeSettings.MailFlow.MessageDeliveryRestrictions;
            }

            EnsureMessageSizeRestrictions(mailFlowSettings.MessageSizeRestrictions, messageSizeRestrictions);
            EnsureMessageDeliveryRestrictions(mailFlowSettings.MessageDeliveryRestrictions, messageDeliveryRestrictions);
        }
    }

    /// <summary>
    /// Contacts reuse the common EmailAddressesEnabled write flag for their external address.
    /// </summary>
    private void EnsureContactExchangePropertiesRestrictions(ExchangeMailContactPropertiesDto props)
    {
        if (!writeSettings.EmailAddresses.EmailAddressesEnabled
            && props.ExternalEmailAddress is not null)
        {
            ThrowPropertyDenied("externalEmailAddress");
        }

        if (!writeSettings.General.MapiRichTextFormatEnabled
            && props.UseMapiRichTextFormat.HasValue)
        {
            ThrowPropertyDenied("useMapiRichTextFormat");
        }
    }

    private void EnsureGroupExchangePropertiesRestrictions(ExchangeMailGroupPropertiesDto props)
    {
        if (!writeSettings.General.ExpansionServerEnabled
            && props.ExpansionServer is not null)
        {
            ThrowPropertyDenied("expansionServer");
        }

        if (!writeSettings.General.SendOofMsgToOriginatorEnabled
            && props.SendOofMessageToOriginator.HasValue)
        {
            ThrowPropertyDenied("sendOofMessageToOriginator");
        }

        // Both report fields share one flag but are checked separately, so the error names the
        // exact field that was sent.
        if (!writeSettings.General.SendDeliveryReportsEnabled
            && props.ReportToManager.HasValue)
        {
            ThrowPropertyDenied("reportToManager");
        }

        if (!writeSettings.General.SendDeliveryReportsEnabled
            && props.ReportToOriginator.HasValue)
        {
            ThrowPropertyDenied("reportToOriginator");
        }
    }

    /// <summary>
    /// Checks resource fields in blocks that mirror FilterResourceMailboxExchangeProperties. Each
    /// block throws on the first field present while its write flag is off.
    /// </summary>
    private void EnsureResourceMailboxExchangePropertiesRestrictions(ExchangeResourceMailboxPropertiesDto resourceMailboxParameters)
    {
        if (!writeSettings.General.AddressBookPolicyEnabled
            && resourceMailboxParameters.AddressBookPolicy is not null)
        {
            ThrowPropertyDenied("addressBookPolicy");
        }

        if (!writeSettings.General.CapacityEnabled
            && resourceMailboxParameters.ResourceCapacity.HasValue)
        {
            ThrowPropertyDenied("resourceCapacity");
        }

        // Delegates and forwarding share a flag. If both are sent, only resourceDelegates is
        // reported, because the first throw ends the call.
        if (!writeSettings.BookingDelegates.DelegatesEnabled)
        {
            if (resourceMailboxParameters.ResourceDelegates is not null)
            {
                ThrowPropertyDenied("resourceDelegates");
            }

            if (resourceMailboxParameters.ForwardRequestsToDelegates.HasValue)
            {
                ThrowPropertyDenied("forwardRequestsToDelegates");
            }
        }

        if (!writeSettings.BookingDelegates.BookingRequestsEnabled
            && resourceMailboxParameters.InPolicyRequests is not null)
        {
            ThrowPropertyDenied("InPolicyRequests");
        }

        if (!writeSettings.BookingDelegates.OutOfPolicyRequestsEnabled
            && resourceMailboxParameters.OutPolicyRequests is not null)
        {
            ThrowPropertyDenied("outPolicyRequests");
        }

        // Any single booking-policy field in the request is enough to be rejected while booking
        // policies are not writable.
        if (!writeSettings.BookingPolicies.Enabled)
        {
            if (resourceMailboxParameters.AllowRecurringMeetings.HasValue)
            {
                ThrowPropertyDenied("allowRecurringMeetings");
            }

            if (resourceMailboxParameters.ScheduleOnlyDuringWorkHours.HasValue)
            {
                ThrowPropertyDenied("scheduleOnlyDuringWorkHours");
            }

            if (resourceMailboxParameters.EnforceSchedulingHorizon.HasValue)
            {
                ThrowPropertyDenied("enforceSchedulingHorizon");
            }

            if (resourceMailboxParameters.BookingWindowInDays.HasValue)
            {
                ThrowPropertyDenied("bookingWindowInDays");
            }

            if (resourceMailboxParameters.MaximumDurationInMinutes.HasValue)
            {
                ThrowPropertyDenied("maximumDurationInMinutes");
            }

            if (resourceMailboxParameters.MeetingOrganizerReply is not null)
            {
                ThrowPropertyDenied("meetingOrganizerReply");
            }

            if (resourceMailboxParameters.SendOrganizerInfoOnRequestDeclined.HasValue)
            {
                ThrowPropertyDenied("sendOrganizerInfoOnRequestDeclined");
            }
        }

        // Any single calendar-processing field in the request is enough to be rejected while
        // calendar settings are not writable.
        if (!writeSettings.Calendar.Enabled)
        {
            if (resourceMailboxParameters.DeleteAttachments.HasValue)
            {
                ThrowPropertyDenied("deleteAttachments");
            }

            if (resourceMailboxParameters.DeleteComments.HasValue)
            {
                ThrowPropertyDenied("deleteComments");
            }

            if (resourceMailboxParameters.DeleteSubject.HasValue)
            {
                ThrowPropertyDenied("deleteSubject");
            }

            if (resourceMailboxParameters.DeleteNonCalendarItems.HasValue)
            {
                ThrowPropertyDenied("deleteNonCalendarItems");
            }

            if (resourceMailboxParameters.AddOrganizerToSubject.HasValue)
            {
                ThrowPropertyDenied("addOrganizerToSubject");
            }

            if (resourceMailboxParameters.RemovePrivateProperty.HasValue)
            {
                ThrowPropertyDenied("removePrivateProperty");
            }

            if (resourceMailboxParameters.TentativePendingApproval.HasValue)
            {
                ThrowPropertyDenied("TentativePendingApproval");
            }
        }

        if (!writeSettings.Delegation.FullAccessEnabled
            && resourceMailboxParameters.FullAccess is not null)
        {
            ThrowPropertyDenied("fullAccessTrustees");
        }
    }

    /// <summary>
    /// User mailboxes are checked at sub-object level: sending any StorageQuotas, DeletedRetention
    /// or CalendarSettings object is rejected outright, without inspecting its fields.
    /// </summary>
    private void EnsureMailboxExchangePropertiesRestrictions(ExchangeMailboxPropertiesDto mailboxParameters)
    {
        if (!writeSettings.MailboxUsage.StorageQuotasEnabled
            && mailboxParameters.StorageQuotas is not null)
        {
            ThrowPropertyDenied("storageQuotas");
        }

        if (!writeSettings.MailboxUsage.DeletedItemsRetentionEnabled
            && mailboxParameters.DeletedRetention is not null)
        {
            ThrowPropertyDenied("deletedRetention");
        }

        if (!writeSettings.Calendar.Enabled
            && mailboxParameters.CalendarSettings is not null)
        {
            ThrowPropertyDenied("calendarSettings");
        }

        // Auto-reply is checked by a looser rule; see EnsureAutomaticReplies.
        EnsureAutomaticReplies(mailboxParameters.AutoReply);

        if (!writeSettings.Delegation.FullAccessEnabled
            && mailboxParameters.FullAccess is not null)
        {
            ThrowPropertyDenied("fullAccessTrustees");
        }

        // MailboxMembers has no read-side counterpart in FilterMailboxExchangeProperties;
        // visibility is answered by IsMailboxMembersEnabled instead.
        if (!writeSettings.Members.Enabled
            && mailboxParameters.MailboxMembers is not null)
        {
            ThrowPropertyDenied("mailboxMembers");
        }

        var policiesSettings = writeSettings.MailboxFeatures.Policies;
        EnsureMailboxPolicies(mailboxParameters, policiesSettings);

        var featuresSettings = writeSettings.MailboxFeatures.Features;
        EnsureMailboxFeatures(mailboxParameters, featuresSettings);
    }

    /// <summary>
    /// These checks look at the DTO's ModificationEnabled flags, not at whether a size value is
    /// present, so a MaxSendSize sent with its flag off passes.
    /// </summary>
    private static void EnsureMessageSizeRestrictions(
        ExchangeMessageSizeRestrictions? msgSizeRestrictions,
        ExchangeMessageSizeRestrictionsSettingsDto? msgSizeRestrictionsSettings)
    {
        if (msgSizeRestrictions is null
            || msgSizeRestrictionsSettings is null)
        {
            return;
        }

        if (msgSizeRestrictionsSettings.MaxSendingMessageSizeEnabled == false
            && msgSizeRestrictions.MaxSendSizeModificationEnabled)
        {
            ThrowPropertyDenied("maxSendSize");
        }

        if (msgSizeRestrictionsSettings.MaxReceivingMessageSizeEnabled == false
            && msgSizeRestrictions.MaxReceiveSizeModificationEnabled)
        {
            ThrowPropertyDenied("maxReceiveSize");
        }
    }

    /// <summary>
    /// Rejects a sender list that is sent, even an empty one, while its write flag is off.
    /// </summary>
    private static void EnsureMessageDeliveryRestrictions(
        ExchangeMessageDeliveryRestrictions? dto,
        ExchangeMessageDeliveryRestrictionsSettingsDto? restrictions)
    {
        if (dto is null || restrictions is null)
        {
            return;
        }

        if (restrictions.AcceptMessagesFromEnabled == false
            && dto.AcceptFrom is not null)
        {
            ThrowPropertyDenied("acceptFrom");
        }

        if (restrictions.RejectMessagesFromEnabled == false
            && dto.RejectFrom is not null)
        {
            ThrowPropertyDenied("rejectFrom");
        }
    }

    /// <summary>
    /// Precondition: when deliveryOptions is non-null, deliveryOptionSettings must be non-null as
    /// well. Only the DTO is null-checked, and the settings are dereferenced directly.
    /// </summary>
    private static void EnsureDeliveryOptions(
        ExchangeDeliveryOptionsDto? deliveryOptions,
        ExchangeDeliveryOptionsSettingsDto? deliveryOptionSettings)
    {
        if (deliveryOptions is null)
        {
            return;
        }

        if (deliveryOptionSettings!.ForwardingAddressEnabled == false
            && deliveryOptions.ForwardTo is not null)
        {
            ThrowPropertyDenied("forwardTo");
        }

        if (!deliveryOptionSettings.RecipientsLimitsEnabled
            && deliveryOptions.RecipientLimits.HasValue)
        {
            ThrowPropertyDenied("recipientLimits");
        }
    }

    /// <summary>
    /// Checks run in a fixed order, so with several forbidden policies sent, sharingPolicy is the
    /// one reported.
    /// </summary>
    private static void EnsureMailboxPolicies(
        ExchangeMailboxPropertiesDto mailboxParameters,
        ExchangePoliciesSettingsDto policiesSettings)
    {
        if (policiesSettings.SharingPolicyEnabled == false && mailboxParameters.SharingPolicy is not null)
        {
            ThrowPropertyDenied("sharingPolicy");
        }

        if (policiesSettings.AddressBookPolicyEnabled == false
            && mailboxParameters.AddressBookPolicy is not null)
        {
            ThrowPropertyDenied("addressBookPolicy");
        }

        if (policiesSettings.RoleAssignmentPolicyEnabled == false
            && mailboxParameters.RoleAssignmentPolicy is not null)
        {
            ThrowPropertyDenied("roleAssignmentPolicy");
        }

        if (policiesSettings.RetentionPolicyEnabled == false
            && mailboxParameters.RetentionPolicy is not null)
        {
            ThrowPropertyDenied("retentionPolicy");
        }
    }

    /// <summary>
    /// Features use ThrowFeatureDenied with readable feature names rather than JSON property names,
    /// so the message wording differs from property errors.
    /// </summary>
    private static void EnsureMailboxFeatures(
        ExchangeMailboxPropertiesDto mailboxParameters,
        ExchangeFeaturesSettingsDto featuresSettings)
    {
        var mailboxFeatures = mailboxParameters.Features;

        if (mailboxFeatures is null)
        {
            return;
        }

        if (mailboxFeatures.Owa is not null
            && featuresSettings.OutlookWebAppEnabled == false)
        {
            ThrowFeatureDenied("Outlook Web App");
        }

        if (mailboxFeatures.ActiveSync is not null
            && featuresSettings.ExchangeActiveSyncEnabled == false)
        {
            ThrowFeatureDenied("Exchange ActiveSync");
        }

        if (mailboxFeatures.OutlookApp is not null
            && featuresSettings.OwaForDevicesEnabled == false)
        {
            ThrowFeatureDenied("Owa for devices");
        }

        if (mailboxFeatures.Um is not null
            && featuresSettings.UnifiedMessagingEnabled == false)
        {
            ThrowFeatureDenied("Unified Messaging");
        }

        if (mailboxFeatures.Mapi is not null
            && featuresSettings.MapiEnabled == false)
        {
            ThrowFeatureDenied("MAPI");
        }

        if (mailboxFeatures.Pop3 is not null
            && featuresSettings.Pop3Enabled == false)
        {
            ThrowFeatureDenied("POP3");
        }

        if (mailboxFeatures.Imap is not null
            && featuresSettings.ImapEnabled == false)
        {
            ThrowFeatureDenied("IMAP");
        }

        if (mailboxFeatures.Archive is not null
            && featuresSettings.ArchivingEnabled == false)
        {
            ThrowFeatureDenied("Archiving");
        }

        if (mailboxFeatures.RetentionHold is not null
            && featuresSettings.RetentionHoldEnabled == false)
        {
            ThrowFeatureDenied("Retention Hold");
        }

        if (mailboxFeatures.LitigationHold is not null
            && featuresSettings.LitigationHoldEnabled == false)
        {
            ThrowFeatureDenied("Litigation Hold");
        }
    }

    /// <summary>
    /// Same precondition as EnsureDeliveryOptions: only the DTO is null-checked, and the settings
    /// are dereferenced directly. Each moderation field is checked against its own flag, unlike the
    /// all-or-nothing rule in FilterMessageApproval.
    /// </summary>
    private static void EnsureMessageApproval(
        ExchangeMessageModerationDto? messageModeration,
        ExchangeMessageApprovalSettingsDto? messageApprovalSettings)
    {
        if (messageModeration is null)
        {
            return;
        }

        if (messageApprovalSettings!.ModerationSwitchEnabled == false
            && messageModeration.ModerationEnabled.HasValue)
        {
            ThrowPropertyDenied("moderationEnabled");
        }

        if (messageApprovalSettings.ModeratorsEnabled == false
            && messageModeration.ModeratedBy is not null)
        {
            ThrowPropertyDenied("moderatedBy");
        }

        if (messageApprovalSettings.DoNotRequireMsgApprovalEnabled == false
            && messageModeration.BypassModerationFrom is not null)
        {
            ThrowPropertyDenied("bypassModerationFrom");
        }

        if (messageApprovalSettings.NotificationsEnabled == false
            && messageModeration.SendModerationNotificationType.HasValue)
        {
            ThrowPropertyDenied("sendModerationNotificationType");
        }
    }

    /// <summary>
    /// Auto-reply is rejected only when all seven write flags are off. If any one flag is on, the
    /// whole object passes without checking individual fields against their flags.
    /// </summary>
    private void EnsureAutomaticReplies(ExchangeAutoReplyValueDto? autoReplyConfiguration)
    {
        if (autoReplyConfiguration is null)
        {
            return;
        }

        var automaticRepliesSettings = writeSettings.AutomaticReplies;

        if (automaticRepliesSettings.AutomaticRepliesSwitchEnabled == false
            && automaticRepliesSettings.TimePeriodEnabled == false
            && automaticRepliesSettings.InsideMyOrganizationEnabled == false
            && automaticRepliesSettings.OutsideMyOrganizationEnabled == false
            && automaticRepliesSettings.BlockCalendarEnabled == false
            && automaticRepliesSettings.AutoDeclineNewInvitationsEnabled == false
            && automaticRepliesSettings.DeclineAllMeetingsEnabled == false)
        {
            ThrowPropertyDenied("autoReply");
        }
    }

    /// <summary>
    /// Declared void but always throws. Callers rely on the exception to stop further checks. The
    /// message comes from a resource template formatted with the current culture, and is sent with
    /// HTTP 405 MethodNotAllowed.
    /// </summary>
    private static void ThrowPropertyDenied(string propertyName)
    {
        throw new WebApiException(
            string.Format(
                CultureInfo.CurrentCulture,
                Strings.PropertyModificationNotAllowedTemplate,
                propertyName),
            System.Net.HttpStatusCode.MethodNotAllowed);
    }

    /// <summary>
    /// Same as ThrowPropertyDenied, but uses the feature template with the display name passed by
    /// EnsureMailboxFeatures.
    /// </summary>
    private static void ThrowFeatureDenied(string featureName)
    {
        throw new WebApiException(
            string.Format(
                CultureInfo.CurrentCulture,
                Strings.ExchangeFeatureModificationNotAllowedTemplate,
                featureName),
            System.Net.HttpStatusCode.MethodNotAllowed);
    }

    /// <summary>
    /// Custom attributes use a fixed resource message with no placeholder, since the check covers
    /// the whole collection rather than one named field.
    /// </summary>
    private static void ThrowCustomAttributesDenied()
    {
        throw new WebApiException(
            Strings.ExtentionAttributesModificationNotAllowed,
            System.Net.HttpStatusCode.MethodNotAllowed);
    }
}
