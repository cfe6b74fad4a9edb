/*
 * Builds the Disable-Mailbox call: the shared disable parameters come first, then the Archive and
 * PublicFolder switches are appended only when their flags are set. The class carries the
 * ExchangeOnlineCmdlet marker with no role parameters listed.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    [ExchangeOnlineCmdlet]
    internal class DisableMailboxCommand : DisableMailCommandBase
    {
        public const string CmdletName = "Disable-Mailbox";

        #region IPSCommand Members

        public override string Name
        {
            get { return CmdletName; }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);

            // Both flags default to false, so a plain instance emits neither switch; AddParameter
            // with only a name adds a switch parameter.
            if (archive)
                psCommand.AddParameter("Archive");

            if (publicFolder)
                psCommand.AddParameter("PublicFolder");
        }

        #endregion

        private bool archive;

        public bool Archive
        {
            get { return archive; }
            set { archive = value; }
        }

        private bool publicFolder;

        public bool PublicFolder
        {
            get { return publicFolder; }
            set { publicFolder = value; }
        }
    }
}
