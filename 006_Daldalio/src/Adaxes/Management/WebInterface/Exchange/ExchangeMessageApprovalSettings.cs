/*
 * Keeps four independent on/off flags for message approval, stored as XML attributes on one
 * element, and copies them one-to-one into ExchangeMessageApprovalSettingsDto and back. No flag
 * depends on another, so ToDto and FromDto can be called in any order.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange;

public class ExchangeMessageApprovalSettings
{
    /// <summary>
    /// Backing fields default to false, which is also the value left in place when an attribute is
    /// missing from the stored element.
    /// </summary>
    private bool moderationSwitchEnabled;
    private bool moderatorsEnabled;
    private bool doNotRequireMsgApprovalEnabled;
    private bool notificationsEnabled;

    [XmlAttribute("moderationSwitchEnabled")]
    public bool ModerationSwitchEnabled
    {
        get => moderationSwitchEnabled;
        set => moderationSwitchEnabled = value;
    }

    [XmlAttribute("moderatorsEnabled")]
    public bool ModeratorsEnabled
    {
        get => moderatorsEnabled;
        set => moderatorsEnabled = value;
    }

    [XmlAttribute("doNotRequireMsgApprovalEnabled")]
    public bool DoNotRequireMsgApprovalEnabled
    {
        get => doNotRequireMsgApprovalEnabled;
        set => doNotRequireMsgApprovalEnabled = value;
    }
    
    [XmlAttribute("notificationsEnabled")]
    public bool NotificationsEnabled
    {
        get => notificationsEnabled;
        set => notificationsEnabled = value;
    }

    public ExchangeMessageApprovalSettingsDto ToDto()
    {
        return new ExchangeMessageApprovalSettingsDto
        {
            ModerationSwitchEnabled = ModerationSwitchEnabled,
            ModeratorsEnabled = ModeratorsEnabled,
            DoNotRequireMsgApprovalEnabled = DoNotRequireMsgApprovalEnabled,
            NotificationsEnabled = NotificationsEnabled
        };
    }

    /// <summary>
    /// Every flag is overwritten, even with false, so the DTO replaces the whole state. The
    /// assignment order here differs from ToDto but has no effect, because each setter only stores
    /// its value.
    /// </summary>
    public void FromDto(ExchangeMessageApprovalSettingsDto dto)
    {
        ModeratorsEnabled = dto.ModeratorsEnabled;
        ModerationSwitchEnabled = dto.ModerationSwitchEnabled;
        DoNotRequireMsgApprovalEnabled = dto.DoNotRequireMsgApprovalEnabled;
        NotificationsEnabled = dto.NotificationsEnabled;
    }
}
