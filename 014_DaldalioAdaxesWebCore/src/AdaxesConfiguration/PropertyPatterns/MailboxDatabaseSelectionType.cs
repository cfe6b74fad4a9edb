/*
 * Ways of selecting a mailbox database. Values are implicit (0, 1, 2), so reordering the members
 * changes them.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns
{
	public enum MailboxDatabaseSelectionType
	{
		None,
		RoundRobin,
		LeastMailboxNumber
	};
}
