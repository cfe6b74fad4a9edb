/*
 * Mutable settings for a move-mailbox request: the target primary and archive databases and the
 * bad and large item limits. Nothing is validated; unset limits default to 0 and unset databases
 * to null.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class ExchangeCreateMoveMailboxRequestParameters
	{
		private MailboxDatabase primaryDB;
		private MailboxDatabase archiveDB;

		private int badItemlimit;
		private int largeItemlimit;
		
		public MailboxDatabase PrimaryDB
		{
			get
			{
				return primaryDB;
			}
			set
			{
				primaryDB = value;
			}
		}

		public MailboxDatabase ArchiveDB
		{
			get
			{
				return archiveDB;
			}
			set
			{
				archiveDB = value;
			}
		}

		public int BadItemlimit
		{
			get
			{
				return badItemlimit;
			}
			set
			{
				badItemlimit = value;
			}
		}

		public int LargeItemlimit
		{
			get
			{
				return largeItemlimit;
			}
			set
			{
				largeItemlimit = value;
			}
		}
	}
}
