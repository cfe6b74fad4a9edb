/*
 * Builds Disable-UMMailbox directly on the identity command rather than on the shared disable
 * base, so it adds Confirm set to false itself to avoid a prompt and ignores the cmdlet output.
 */
using PSObject = System.Management.Automation.PSObject;
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal class DisableUMMailboxCommand : IdentityPowerShellCommand
    {
        #region IPSCommand Members

        public override string Name
        {
            get { return "Disable-UMMailbox"; }
        }

        public override void ProcessResult(IList<PSObject> results)
        {
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);

	        psCommand.AddParameter("Confirm", false);
        }

        #endregion
    }
}
