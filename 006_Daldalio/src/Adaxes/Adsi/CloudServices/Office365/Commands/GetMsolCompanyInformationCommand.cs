/*
 * Runs Get-MsolCompanyInformation without parameters, and the generic base class types each result
 * as a CompanyInformationPropertySet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
    internal class GetMsolCompanyInformationCommand : GetPowerShellCommand<CompanyInformationPropertySet>
    {
        public override string Name
        {
            get { return "Get-MsolCompanyInformation"; }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {}
    }
}
