/*
 * Builds the Enable-Mailbox call from settable options. The shared Alias and Confirm parameters
 * come first, then Database and ArchiveDatabase when they are non-empty, and the Archive, Room and
 * Force switches when they are true. Options left at their defaults add nothing, so a bare
 * instance sends only the inherited parameters.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdletAttribute]
    internal class EnableMailboxCommand : EnableMailCommandBase
    {
        public const string CmdletName = "Enable-Mailbox";

        public override string Name
        {
            get { return CmdletName; }
        }

        #region IPSCommand Members

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);

            if (!string.IsNullOrEmpty(database))
                psCommand.AddParameter("Database", database);

            // Archive and ArchiveDatabase are independent: ArchiveDatabase is sent whenever it is
            // non-empty, even with Archive false.
            if (archive)
                psCommand.AddParameter("Archive");

            if (!string.IsNullOrEmpty(archiveDatabase))
                psCommand.AddParameter("ArchiveDatabase", archiveDatabase);

            if (room)
                psCommand.AddParameter("Room");

            // Like every switch here, Force is sent by name only; a false value omits it instead
            // of passing false.
            if (force)
                psCommand.AddParameter("Force");
        }

        #endregion

        private string database;

        public string Database
        {
            get { return database; }
            set { database = value; }
        }

        private bool archive;

        public bool Archive
        {
            get { return archive; }
            set { archive = value; }
        }

        private string archiveDatabase;

        public string ArchiveDatabase
        {
            get { return archiveDatabase; }
            set { archiveDatabase = value; }
        }

        private bool room;

        public bool Room
        {
            get { return room; }
            set { room = value; }
        }

        private bool force;

        public bool Force
        {
            get { return force; }
            set { force = value; }
        }
    }
}
