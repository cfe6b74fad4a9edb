/*
 * Base for commands that can target a specific domain controller. DomainController is a plain
 * settable value, and it becomes the DomainController parameter only when it is non-empty.
 */
using PSObject = System.Management.Automation.PSObject;
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
    internal abstract class DomainControllerPowerShellCommand : PowerShellCommand, IDomainControllerPowerShellCommand
    {
        #region IDomainControllerPSCommand Members

        private string domainController;
        public string DomainController
        {
            get { return domainController; }
            set { domainController = value; }
        }

        #endregion

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            // A null or empty value leaves the parameter out, so an empty server name is never
            // passed.
            if (!string.IsNullOrEmpty(domainController))
                psCommand.AddParameter("DomainController", domainController);
        }
    }
}
