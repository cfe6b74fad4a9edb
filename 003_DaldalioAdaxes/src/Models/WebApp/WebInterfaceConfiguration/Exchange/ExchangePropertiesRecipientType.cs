/*
 * Recipient kinds for Exchange properties; these are sequential values, not flags, so All (18) is
 * a value of its own rather than a combination.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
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
		/// <summary>
		/// Explicit from 9 onward, following LinkedMailbox at 8 without a gap.
		/// </summary>
		User = 9,
		UserMailboxErrors = 10,
		DynamicDistributionGroup = 11,
		MailUniversalDistributionGroup = 12,
		MailUniversalSecurityGroup = 13,
		GroupMailbox = 14,
		PublicFolder = 15,
		OrganizationalUnit = 16,
		None = 17,
		All = 18,
	}
}
