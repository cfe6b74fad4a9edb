namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	/// <summary>
	/// Values are implicit from 0 and must match WI_EXCHANGEPROPERTIESRECIPIENTTYPE_ENUM; new types
	/// go at the end.
	/// </summary>
	public enum ExchangePropertiesRecipientType // WI_EXCHANGEPROPERTIESRECIPIENTTYPE_ENUM
	{
		UserMailbox = 0,
		MailEnabledUser,
		MailEnabledContact,
		MailEnabledGroup,
		MailEnabledUserAndContact,
		RoomMailbox,
		EquipmentMailbox,
		SharedMailbox,
		LinkedMailbox,
	}
}
