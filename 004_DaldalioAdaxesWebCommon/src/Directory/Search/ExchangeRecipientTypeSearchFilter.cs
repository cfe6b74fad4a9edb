/*
 * Lists Exchange recipient categories for directory search filters. Values are implicit, starting
 * at 0 for All.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Search
{
	public enum ExchangeRecipientTypeSearchFilter
	{
		All,
		Mailboxes,
		MailboxesWithArchive,
		MailEnabledGroups,
		MailEnabledUsers,
		MailEnabledContacts,
		MailboxesOrMailEnabledUsers,
		MailboxesOrMailEnabledPersons,
		MailEnabledUserOrContact
	}
}
