/*
 * Builds Enable-RemoteMailbox from independent optional settings. It derives directly from the
 * identity command, so unlike the Enable-Mailbox family it adds no Confirm parameter and handles
 * Alias itself. Each string option becomes a parameter only when it is non-empty, and each boolean
 * becomes a name-only switch only when it is true. Cmdlet output is discarded.
 */
using PSObject = System.Management.Automation.PSObject;
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class EnableRemoteMailboxCommand : IdentityPowerShellCommand
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Enable-RemoteMailbox"; }
        }

        /// <summary>
        /// Output is ignored, so the command keeps no state from the call.
        /// </summary>
        public override void ProcessResult(IList<PSObject> results)
        {
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);

            // With every option at its default only the inherited parameters are sent; setting
            // just RemoteRoutingAddress and Shared, for example, adds those two and nothing else.
            if (!string.IsNullOrEmpty(remoteRoutingAddress))
                psCommand.AddParameter("RemoteRoutingAddress", remoteRoutingAddress);

            if (!string.IsNullOrEmpty(alias))
                psCommand.AddParameter("Alias", alias);

            // Equipment, Room and Shared are each checked on their own, so several can be sent
            // together in one call.
            if (equipment)
                psCommand.AddParameter("Equipment");

            if (room)
                psCommand.AddParameter("Room");

            if (shared)
                psCommand.AddParameter("Shared");

            if (archive)
                psCommand.AddParameter("Archive");

            // ArchiveName is sent whenever it is non-empty, whether or not the Archive switch is
            // set.
            if (!string.IsNullOrEmpty(archiveName))
                psCommand.AddParameter("ArchiveName", archiveName);

            if (!string.IsNullOrEmpty(primarySmtpAddress))
                psCommand.AddParameter("PrimarySmtpAddress", primarySmtpAddress);
        }

        #endregion

        private string remoteRoutingAddress;

        public string RemoteRoutingAddress
        {
            get { return remoteRoutingAddress; }
            set { remoteRoutingAddress = value; }
        }

        private string alias;

        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }

        private bool equipment;

        public bool Equipment
        {
            get { return equipment; }
            set { equipment = value; }
        }

        private bool room;

        public bool Room
        {
            get { return room; }
            set { room = value; }
        }

        private bool shared;

        public bool Shared
        {
            get { return shared; }
            set { shared = value; }
        }

        private bool archive;

        public bool Archive
        {
            get { return archive; }
            set { archive = value; }
        }

        private string archiveName;

        public string ArchiveName
        {
            get { return archiveName; }
            set { archiveName = value; }
        }

        private string primarySmtpAddress;

        public string PrimarySmtpAddress
        {
            get { return primarySmtpAddress; }
            set { primarySmtpAddress = value; }
        }
    }
}
