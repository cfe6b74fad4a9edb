/*
 * Runs Get-HybridConfiguration with no parameters and reads the results as
 * HybridConfigurationPropertySet.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands
{
	class GetHybridConfigurationCommand : Daldalio.Adaxes.Adsi.PowerShell.GetPowerShellCommand<HybridConfigurationPropertySet>
	{
		#region IPSCommand Members

		public override string Name { get { return "Get-HybridConfiguration"; } }

		/// <summary>
		/// Nothing is added, so the cmdlet runs with its own defaults.
		/// </summary>
		protected override void AddPSCommandParameters(PSCommand psCommand)
		{
		}

		#endregion
	}
}
