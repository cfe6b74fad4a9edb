/*
 * Stores one enabled flag as an XML attribute, which stays false when the attribute is absent, and
 * copies it to and from ExchangeMembersSettingsDto. FromDto needs a non-null dto.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange;

public class ExchangeMembersSettings
{
    [XmlAttribute("enabled")]
    public bool Enabled { get; set; }

    public ExchangeMembersSettingsDto ToDto()
    {
        return new ExchangeMembersSettingsDto
        {
            Enabled = Enabled
        };
    }

    public void FromDto(ExchangeMembersSettingsDto dto)
    {
        Enabled = dto.Enabled;
    }
}
