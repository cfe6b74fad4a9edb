/*
 * Issues Remove-MailboxExportRequest with the stored Identity and confirmation off, after the
 * parameters MailboxExportBaseCommand adds; results are ignored.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class RemoveMailboxExportRequestCommand : MailboxExportBaseCommand
    {
        private string identity;

        public override string Name
        {
            get { return "Remove-MailboxExportRequest"; }
        }

        public override void ProcessResult(System.Collections.Generic.IList<System.Management.Automation.PSObject> results)
        {
            //do nothing
        }

        protected override void AddPSCommandParameters(System.Management.Automation.PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);
            // Passed even when Identity was never set, in which case the value is null.
            psCommand.AddParameter("Identity", identity);
            psCommand.AddParameter("Confirm", false);
        }

        public string Identity
        {
            get { return identity; }
            set { identity = value; }
        }
    }
}
