/*
 * Ties a recipient type to the Exchange property settings that apply to it, with a switch that
 * enables the entry.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	public class ExchangePropertiesSettingsRecipientTypeDto
	{
		public bool Enabled
		{
			get;
			set;
		}

		public ExchangePropertiesRecipientType RecipientType
		{
			get;
			set;
		}

		public ExchangePropertiesSettingsDto ExchangePropertiesSettings
		{
			get;
			set;
		}
	}
}
