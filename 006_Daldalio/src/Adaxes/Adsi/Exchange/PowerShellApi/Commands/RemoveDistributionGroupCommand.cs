/*
 * Issues Remove-DistributionGroup for the base command's identity with confirmation off and
 * BypassSecurityGroupManagerCheck set to true; the output is discarded.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    /// <summary>
    /// The parameter named in CheckRoleWithParameters is the same one AddPSCommandParameters always
    /// passes.
    /// </summary>
    [ExchangeOnlineCmdlet(CheckRoleWithParameters = new string[] { @"BypassSecurityGroupManagerCheck" })]
    internal class RemoveDistributionGroupCommand : IdentityPowerShellCommand
    {
        public const string CmdletName = "Remove-DistributionGroup";

        public override string Name
        {
            get
            {
                return CmdletName;
            }
        }

        protected override void AddPSCommandParameters(System.Management.Automation.PSCommand psCommand)
        {
            base.AddPSCommandParameters(psCommand);
            psCommand.AddParameter("Confirm", false);
            psCommand.AddParameter("BypassSecurityGroupManagerCheck", true);
        }

        // Returned objects are neither stored nor checked.
        public override void ProcessResult(System.Collections.Generic.IList<System.Management.Automation.PSObject> results)
        {
            // noop
        }
    }
}
