/*
 * Maps the approval-request settings held on one directory object to and from an
 * ApprovalSettingsDto. ToDto reads the five notification kinds, the email font and the retention
 * periods, and any attribute that is absent falls back to a default instead of failing. FromDto
 * stages all three groups on the object through Put and SetStringValue, then commits them with a
 * single SetInfo call. ResetToDefaults sends the built-in defaults through the same FromDto path.
 * NotificationAttributeNames gives each notification type its attribute names, so the read path
 * and the write path always use the same names.
 */
namespace Daldalio.Adaxes.Management;

using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests;
using Daldalio.Adaxes.Resources;

internal class ApprovalSettingsManager
{
    /// <summary>
    /// Every read and write goes to this object; staged values reach the directory only when
    /// FromDto calls SetInfo.
    /// </summary>
    private readonly IAdmObject approvalSettings;

    private const string notificationDefaultFontName = "Arial";
    private const int notificationDefaultFontSize = 10;
    /// <summary>
    /// These defaults serve two purposes: they are the fallback when a retention attribute is
    /// missing on read, and they are the values CreateDefaultSettings produces.
    /// </summary>
    private const int processedRequestDefaultDays = 365;
    private const int pendingRequestDefaultDays = 365;

    public ApprovalSettingsManager(IAdmObject approvalSettings)
    {
        this.approvalSettings = approvalSettings;
    }

    /// <summary>
    /// Every read passes throwIfNotFound false, so an object with none of these attributes still
    /// yields a full DTO built from defaults.
    /// </summary>
    public ApprovalSettingsDto ToDto()
    {
        return new()
        {
            EmailNotifications = GetNotifications(),
            EmailFont = GetNotificationFont(),
            Retention = GetRetention()
        };
    }

    /// <summary>
    /// The three write helpers only stage values, and SetInfo then commits them all together; if a
    /// helper throws, for example on an unknown notification type, SetInfo is never reached. A null
    /// value throws at the first member access.
    /// </summary>
    public void FromDto(ApprovalSettingsDto value)
    {
        WriteNotifications(value.EmailNotifications);
        WriteNotificationFont(value.EmailFont);
        WriteRetention(value.Retention);

        ((IADs)approvalSettings).SetInfo();
    }

    /// <summary>
    /// The defaults go through FromDto, so a reset is committed at once, like any other save.
    /// </summary>
    public void ResetToDefaults() => FromDto(CreateDefaultSettings());

    /// <summary>
    /// There is one entry per notification type, in the same order GetNotifications uses; only the
    /// Submitted entry sets EmbedApprovalLinks.
    /// </summary>
    public static ApprovalSettingsDto CreateDefaultSettings()
    {
        var emailNotifications = new ApprovalSettingsNotificationDto[]
        {
            new()
            {
                // Submitted is the only type whose embed-links flag is read and written, which is
                // why only this entry sets it.
                Type = ApprovalSettingsNotificationType.Submitted,
                Enabled = true,
                Subject = MailStrings.ApprovalRequestNotificationInitiatedSubject,
                Header = MailStrings.ApprovalRequestNotificationInitiatedHeader,
                Footer = MailStrings.ApprovalRequestNotificationFooter,
                EmbedApprovalLinks = true,
            },
            new()
            {
                Type = ApprovalSettingsNotificationType.Approved,
                Enabled = true,
                Subject = MailStrings.ApprovalRequestNotificationApprovedSubject,
                Header = MailStrings.ApprovalRequestNotificationApprovedHeader,
                Footer = MailStrings.ApprovalRequestNotificationFooter,
            },
            new()
            {
                Type = ApprovalSettingsNotificationType.Denied,
                Enabled = true,
                Subject = MailStrings.ApprovalRequestNotificationDeniedSubject,
                Header = MailStrings.ApprovalRequestNotificationDeniedHeader,
                Footer = MailStrings.ApprovalRequestNotificationFooter,
            },
            new()
            {
                Type = ApprovalSettingsNotificationType.Canceled,
                Enabled = true,
                Subject = MailStrings.ApprovalRequestNotificationCancelledSubject,
                Header = MailStrings.ApprovalRequestNotificationCancelledHeader,
                Footer = MailStrings.ApprovalRequestNotificationFooter,
            },
            new()
            {
                Type = ApprovalSettingsNotificationType.Failed,
                Enabled = true,
                Subject = MailStrings.ApprovalRequestNotificationFailedSubject,
                Header = MailStrings.ApprovalRequestNotificationFailedHeader,
                Footer = MailStrings.ApprovalRequestNotificationFooter,
            }
        };

        var notificationFont = new ApprovalSettingsNotificationFontDto
        {
            Name = notificationDefaultFontName,
            Size = notificationDefaultFontSize,
        };

        // Both periods are positive, so WriteRetention stores them unchanged; on read, a stored 0
        // would instead mean no limit.
        var retention = new ApprovalSettingsRetentionDto
        {
            ProcessedRequestRetentionDays = processedRequestDefaultDays,
            PendingRequestRetentionDays = pendingRequestDefaultDays,
        };

        return new()
        {
            EmailNotifications = emailNotifications,
            EmailFont = notificationFont,
            Retention = retention,
        };
    }

    /// <summary>
    /// Built fresh for each read or write of a notification, so an unrecognised type throws
    /// ArgumentOutOfRangeException on both paths.
    /// </summary>
    private readonly struct NotificationAttributeNames
    {
        public NotificationAttributeNames(
            ApprovalSettingsNotificationType type
            )
        {
            switch (type)
            {
                case ApprovalSettingsNotificationType.Submitted:
                    Disabled = "adm-RequestEmailDisabledInitiated";
                    Subject = "adm-RequestEmailTemplateInitiatedSubject";
                    Header = "adm-RequestEmailTemplateInitiatedHeader";
                    Footer = "adm-RequestEmailTemplateInitiatedFooter";
                    break;
                case ApprovalSettingsNotificationType.Approved:
                    Disabled = "adm-RequestEmailDisabledApproved";
                    Subject = "adm-RequestEmailTemplateApprovedSubject";
                    Header = "adm-RequestEmailTemplateApprovedHeader";
                    Footer = "adm-RequestEmailTemplateApprovedFooter";
                    break;
                case ApprovalSettingsNotificationType.Denied:
                    Disabled = "adm-RequestEmailDisabledDenied";
                    Subject = "adm-RequestEmailTemplateDeniedSubject";
                    Header = "adm-RequestEmailTemplateDeniedHeader";
                    Footer = "adm-RequestEmailTemplateDeniedFooter";
                    break;
                case ApprovalSettingsNotificationType.Canceled:
                    Disabled = "adm-RequestEmailDisabledCancelled";
                    Subject = "adm-RequestEmailTemplateCancelledSubject";
                    Header = "adm-RequestEmailTemplateCancelledHeader";
                    Footer = "adm-RequestEmailTemplateCancelledFooter";
                    break;
                case ApprovalSettingsNotificationType.Failed:
                    Disabled = "adm-RequestEmailDisabledFailed";
                    Subject = "adm-RequestEmailTemplateFailedSubject";
                    Header = "adm-RequestEmailTemplateFailedHeader";
                    Footer = "adm-RequestEmailTemplateFailedFooter";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), $"Unknown notification type: {type}");
            }

            // This attribute is the same for every type and is assigned after the switch, but
            // callers read it only for Submitted.
            EmbedApprovalLinks = "adm-ApproveDenyRequestLinksGenerationEnabled";
        }

        public readonly string Disabled;
        public readonly string Subject;
        public readonly string Header;
        public readonly string Footer;
        public readonly string EmbedApprovalLinks;
    }

    /// <summary>
    /// The order matches CreateDefaultSettings, which keeps a read DTO and the defaults aligned
    /// entry by entry.
    /// </summary>
    private ApprovalSettingsNotificationDto[] GetNotifications()
    {
        return
        [
            GetNotification(ApprovalSettingsNotificationType.Submitted),
            GetNotification(ApprovalSettingsNotificationType.Approved),
            GetNotification(ApprovalSettingsNotificationType.Denied),
            GetNotification(ApprovalSettingsNotificationType.Canceled),
            GetNotification(ApprovalSettingsNotificationType.Failed),
        ];
    }

    private ApprovalSettingsNotificationDto GetNotification(ApprovalSettingsNotificationType type)
    {
        NotificationAttributeNames attributes = new(type);

        // The setting is stored as a disabled flag, so a missing attribute (default false) reads
        // back as Enabled = true.
        var disabled = approvalSettings.GetAttributeValue<bool>(attributes.Disabled, /*defaultValue*/false, /*throwIfNotFound*/false);

        var subject = approvalSettings.GetAttributeValue<string>(attributes.Subject, /*defaultValue*/string.Empty, /*throwIfNotFound*/false);
        var header = approvalSettings.GetAttributeValue<string>(attributes.Header, /*defaultValue*/string.Empty, /*throwIfNotFound*/false);
        var footer = approvalSettings.GetAttributeValue<string>(attributes.Footer, /*defaultValue*/string.Empty, /*throwIfNotFound*/false);

        // For every type other than Submitted this stays null, which tells "not applicable" apart
        // from an explicit false.
        bool? embedApprovalLinks = null;
        if (type == ApprovalSettingsNotificationType.Submitted)
        {
            embedApprovalLinks = approvalSettings.GetAttributeValue<bool>(attributes.EmbedApprovalLinks, /*defaultValue*/false, /*throwIfNotFound*/false);
        }

        return new ApprovalSettingsNotificationDto()
        {
            Type = type,
            Enabled = !disabled,
            Subject = subject,
            Header = header,
            Footer = footer,
            EmbedApprovalLinks = embedApprovalLinks
        };
    }

    private ApprovalSettingsNotificationFontDto GetNotificationFont()
    {
        // If an attribute is absent, the font falls back to the same name and size that the
        // defaults use.
        var fontName = approvalSettings.GetAttributeValue("adm-RequestEmailTemplateFontName", notificationDefaultFontName, false);
        var fontSize = approvalSettings.GetAttributeValue("adm-RequestEmailTemplateFontSize", notificationDefaultFontSize, false);

        return new()
        {
            Name = fontName,
            Size = fontSize
        };
    }

    /// <summary>
    /// A stored value of 0 or below turns into null, meaning no limit: for example, 0 gives null
    /// and 30 gives 30. A missing attribute gives 365.
    /// </summary>
    private ApprovalSettingsRetentionDto GetRetention()
    {
        const int noLimitValue = 0;

        var processedRequestRetentionDays = approvalSettings.GetAttributeValue("adm-ProcessedApprovalRetentionPeriod", processedRequestDefaultDays, /*throwIfNotFound*/false);
        var pendingRequestRetentionDays = approvalSettings.GetAttributeValue("adm-PendingApprovalRetentionPeriod", pendingRequestDefaultDays, false);

        return new()
        {
            ProcessedRequestRetentionDays = processedRequestRetentionDays <= noLimitValue ? null : processedRequestRetentionDays,
            PendingRequestRetentionDays = pendingRequestRetentionDays <= noLimitValue ? null : pendingRequestRetentionDays,
        };
    }

    /// <summary>
    /// Each entry's attribute names come from its own Type, so the array order does not matter.
    /// Types missing from the array keep their current values, and if a type appears twice, the
    /// later entry is staged last.
    /// </summary>
    private void WriteNotifications(ApprovalSettingsNotificationDto[] notifications)
    {
        foreach (var notification in notifications)
        {
            // Enabled is written inverted: an enabled notification puts null into the disabled
            // attribute, and a disabled one puts true.
            NotificationAttributeNames attributes = new(notification.Type);

            ((IADs)approvalSettings).Put(attributes.Disabled, notification.Enabled ? null : (object)true);

            approvalSettings.SetStringValue(attributes.Subject, notification.Subject);
            approvalSettings.SetStringValue(attributes.Header, notification.Header);
            approvalSettings.SetStringValue(attributes.Footer, notification.Footer);

            // Only Submitted carries the embed-links attribute, and its nullable value is passed
            // to Put as it is.
            if (notification.Type == ApprovalSettingsNotificationType.Submitted)
            {
                ((IADs)approvalSettings).Put(attributes.EmbedApprovalLinks, notification.EmbedApprovalLinks);
            }
        }
    }

    /// <summary>
    /// The name goes through SetStringValue and the size through a direct Put.
    /// </summary>
    private void WriteNotificationFont(ApprovalSettingsNotificationFontDto notificationFont)
    {
        approvalSettings.SetStringValue("adm-RequestEmailTemplateFontName", notificationFont.Name);
        ((IADs)approvalSettings).Put("adm-RequestEmailTemplateFontSize", notificationFont.Size);
    }

    /// <summary>
    /// A null period (no limit) is written as 0, which GetRetention reads back as null, so the
    /// value survives a round trip.
    /// </summary>
    private void WriteRetention(ApprovalSettingsRetentionDto retention)
    {
        ((IADs)approvalSettings).Put("adm-ProcessedApprovalRetentionPeriod", retention.ProcessedRequestRetentionDays ?? 0);
        ((IADs)approvalSettings).Put("adm-PendingApprovalRetentionPeriod", retention.PendingRequestRetentionDays ?? 0);
    }
}
