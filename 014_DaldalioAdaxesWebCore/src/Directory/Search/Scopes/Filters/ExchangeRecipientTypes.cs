/*
 * Flags for Exchange recipient kinds; each member is its own bit, so UserMailbox with
 * SharedMailbox is 3 and all nine together are 511.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.Search.Scopes.Filters
{
	[Flags]
	public enum ExchangeRecipientTypes
	{
		UserMailbox = 1,
		SharedMailbox = 1 << 1,
		LinkedMailbox = 1 << 2,
		RoomMailbox = 1 << 3,
		EquipmentMailbox = 1 << 4,
		MailEnabledGroups = 1 << 5,
		MailEnabledUsers = 1 << 6,
		MailEnabledContacts = 1 << 7,
		MailEnabledUserOrContact = 1 << 8,
	}
}
