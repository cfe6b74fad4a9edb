/*
 * Holds two flags for the maximum receiving and sending message size, stored as XML attributes and
 * copied to and from ExchangeMessageSizeRestrictionsSettingsDto. Within ExchangeMailFlowSettings,
 * this section is exported for the widest set of non-mailbox recipient types, which includes
 * MailEnabledContact.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange;

public class ExchangeMessageSizeRestrictionsSettings
{
    private bool maxReceivingMessageSizeEnabled;
    private bool maxSendingMessageSizeEnabled;

    [XmlAttribute("maxReceivingMessageSizeEnabled")]
    public bool MaxReceivingMessageSizeEnabled
    {
        get => maxReceivingMessageSizeEnabled;
        set => maxReceivingMessageSizeEnabled = value;
    }

    [XmlAttribute("maxSendingMessageSizeEnabled")]
    public bool MaxSendingMessageSizeEnabled
    {
        get => maxSendingMessageSizeEnabled;
        set => maxSendingMessageSizeEnabled = value;
    }

    /// <summary>
    /// Builds a new DTO on each call, so changes to the returned object do not flow back into these
    /// flags.
    /// </summary>
    public ExchangeMessageSizeRestrictionsSettingsDto ToDto()
    {
        return new ExchangeMessageSizeRestrictionsSettingsDto
        {
            MaxReceivingMessageSizeEnabled = MaxReceivingMessageSizeEnabled,
            MaxSendingMessageSizeEnabled = MaxSendingMessageSizeEnabled
            
        };
    }

    public void FromDto(ExchangeMessageSizeRestrictionsSettingsDto dto)
    {
        MaxReceivingMessageSizeEnabled = dto.MaxReceivingMessageSizeEnabled;
        MaxSendingMessageSizeEnabled = dto.MaxSendingMessageSizeEnabled;
    }
}
