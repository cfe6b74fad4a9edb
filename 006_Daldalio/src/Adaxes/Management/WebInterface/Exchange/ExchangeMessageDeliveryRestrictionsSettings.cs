/*
 * Holds two flags for accepting and rejecting messages, stored as XML attributes and copied to and
 * from ExchangeMessageDeliveryRestrictionsSettingsDto. ExchangeMailFlowSettings calls ToDto for
 * mailbox types and for some non-mailbox recipient types, and calls FromDto when a mail-flow DTO
 * carries this section.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange;

public class ExchangeMessageDeliveryRestrictionsSettings
{
    private bool acceptMessagesFromEnabled;
    private bool rejectMessagesFromEnabled;

    [XmlAttribute("acceptMessagesFromEnabled")]
    public bool AcceptMessagesFromEnabled
    {
        get => acceptMessagesFromEnabled;
        set => acceptMessagesFromEnabled = value;
    }

    [XmlAttribute("rejectMessagesFromEnabled")]
    public bool RejectMessagesFromEnabled
    {
        get => rejectMessagesFromEnabled;
        set => rejectMessagesFromEnabled = value;
    }

    public ExchangeMessageDeliveryRestrictionsSettingsDto ToDto()
    {
        return new ExchangeMessageDeliveryRestrictionsSettingsDto
        {
            AcceptMessagesFromEnabled = AcceptMessagesFromEnabled,
            RejectMessagesFromEnabled = RejectMessagesFromEnabled
            
        };
    }

    /// <summary>
    /// Both flags are overwritten from the DTO. A null dto throws NullReferenceException.
    /// </summary>
    public void FromDto(ExchangeMessageDeliveryRestrictionsSettingsDto dto)
    {
        AcceptMessagesFromEnabled = dto.AcceptMessagesFromEnabled;
        RejectMessagesFromEnabled = dto.RejectMessagesFromEnabled;
    }
}
