/*
 * Holds a primary and an archive mailbox database, both fixed by the constructor and exposed only
 * through getters, so an instance's pair cannot be reassigned later. Neither argument is checked,
 * so either property can return null.
 */
using Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Dto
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
