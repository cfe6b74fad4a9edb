/*
 * Which mailbox parts a move covers; PrimaryAndArchive is 0, the default.
 */
namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
	#region MoveMailboxMode

	public enum MoveMailboxMode
	{
		PrimaryAndArchive,
		PrimaryOnly,
		ArchiveOnly
	}

	#endregion
}
