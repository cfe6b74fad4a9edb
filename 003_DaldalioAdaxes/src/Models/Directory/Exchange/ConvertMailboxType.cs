/*
 * Target kinds for a mailbox conversion, with explicit values 0 to 3.
 */
namespace Daldalio.Adaxes.Models.Directory.Exchange
{
	public enum ConvertMailboxType
	{
		Regular = 0,
		Shared = 1,
		Room = 2,
		Equipment = 3,
	}
}
