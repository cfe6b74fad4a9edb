/*
 * Runs Get-MsolDomain without parameters, and the generic base class types each result as a
 * DomainPropertySet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
    internal class GetMsolDomainCommand : GetPowerShellCommand<DomainPropertySet>
    {
        public override string Name
        {
            get { return "Get-MsolDomain"; }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {}
    }
}
