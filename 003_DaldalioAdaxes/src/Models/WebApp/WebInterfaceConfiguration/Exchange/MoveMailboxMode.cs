/*
 * Which mailbox parts to move: both 0, primary only 1, archive only 2.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	public enum MoveMailboxMode // WI_MOVEMAILBOXMODE_ENUM
	{
		PrimaryAndArchive = 0,
		PrimaryOnly,
		ArchiveOnly,
	}
}
