/*
 * Stores a single enabled flag as an XML attribute and copies it to and from
 * ExchangeMailTipSettingsDto. FromDto always overwrites the flag and needs a non-null dto.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

#nullable disable
namespace Daldalio.Adaxes.Management.WebInterface.Exchange;

public class ExchangeMailTipSettings
{
	private bool enabled;

	[XmlAttribute("enabled")]
	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	public ExchangeMailTipSettingsDto ToDto()
	{
		return new ExchangeMailTipSettingsDto
		{
			Enabled = Enabled
		};
	}

	public void FromDto(ExchangeMailTipSettingsDto dto)
	{
		Enabled = dto.Enabled;
	}
}
