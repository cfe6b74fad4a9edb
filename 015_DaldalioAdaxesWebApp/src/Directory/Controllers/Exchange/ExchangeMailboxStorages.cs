/*
 * Pairs a primary and an archive mailbox database description, fixed at construction and exposed
 * read-only; either may be null, since the constructor does not check them.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
	public class ExchangeMailboxStorages
	{
		private readonly MailboxDatabaseDto primaryDB;
		private readonly MailboxDatabaseDto archiveDB;

		public ExchangeMailboxStorages(MailboxDatabaseDto primaryDB, MailboxDatabaseDto archiveDB)
		{
			this.primaryDB = primaryDB;
			this.archiveDB = archiveDB;
		}

		public MailboxDatabaseDto PrimaryDB
		{
			get { return primaryDB; }
		}

		public MailboxDatabaseDto ArchiveDB
		{
			get { return archiveDB; }
		}
	}
}
