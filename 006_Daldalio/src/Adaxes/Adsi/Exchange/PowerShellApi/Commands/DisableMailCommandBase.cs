/*
 * Shared base for the Disable-* mail commands: after the inherited parameters it adds Confirm set
 * to false so the cmdlet does not prompt, and it discards the cmdlet output.
 */
using PSObject = System.Management.Automation.PSObject;
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal abstract class DisableMailCommandBase : IdentityPowerShellCommand
    {
        #region IPSCommand Members

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);

			psCommand.AddParameter("Confirm", false);
        }

        public override void ProcessResult(IList<PSObject> results)
        {
        }

        #endregion
    }
}
