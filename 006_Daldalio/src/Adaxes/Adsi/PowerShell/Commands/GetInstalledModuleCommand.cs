/*
 * Describes a Get-InstalledModule call whose result rows are read through
 * InstalledModulePropertySet. AddPSCommandParameters copies only the filters that are set onto the
 * PSCommand, so a filter left unset leaves the cmdlet's own default in force.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell.Commands
{
    using System;
    using System.Management.Automation;

    internal class GetInstalledModuleCommand : GetPowerShellCommand<InstalledModulePropertySet>
    {
        public string ModuleName { get; set; }

        public Version MinimumVersion { get; set; }

        public Version RequiredVersion { get; set; }

        public override string Name
        {
            get { return "Get-InstalledModule"; }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            // An empty string counts as unset, so no -Name parameter is sent instead of an empty
            // name.
            if (!string.IsNullOrEmpty(ModuleName))
            {
                psCommand.AddParameter("Name", ModuleName);
            }

            if (MinimumVersion != null)
            {
                psCommand.AddParameter("MinimumVersion", MinimumVersion);
            }

            if (RequiredVersion != null)
            {
                psCommand.AddParameter("RequiredVersion", RequiredVersion);
            }
        }
    }
}
