/*
 * Runs Get-MsolAccountSku with no parameters; the generic base class types its results as
 * AccountSkuDetailsPropertySet.
 */
using System.Management.Automation;
using Daldalio.Adaxes.Adsi.PowerShell;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365.Commands
{
    internal class GetMsolAccountSkuCommand : GetPowerShellCommand<AccountSkuDetailsPropertySet>
	{
		public override string Name
		{
			get { return "Get-MsolAccountSku"; }
		}

		protected override void AddPSCommandParameters(PSCommand psCommand)
		{}
	}
}
