/*
 * Describes a Get-PackageProvider call whose results are read through PackageProviderPropertySet.
 * -Name is added only when a provider name is given.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell.Commands
{
    using System.Management.Automation;

    internal class GetPackageProviderCommand : GetPowerShellCommand<PackageProviderPropertySet>
    {
        public string ProviderName { get; set; }

        public bool ListAvailable { get; set; }

        public override string Name
        {
            get { return "Get-PackageProvider"; }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            if (!string.IsNullOrEmpty(ProviderName))
            {
                psCommand.AddParameter("Name", ProviderName);
            }

            // The switch is sent only when true, so false leaves the parameter off the command.
            if (ListAvailable)
            {
                psCommand.AddParameter("ListAvailable", ListAvailable);
            }
        }
    }
}
