using System;
using System.Collections.Generic;

using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.PowerShell.Commands
{
    /// <summary>
    /// Provides an access to the Install-PackageProvider PowerShell command.
    /// (see https://learn.microsoft.com/en-us/powershell/module/packagemanagement/install-packageprovider)
    /// </summary>
    internal class InstallPackageProviderCommand : PowerShellCommand
    {
        /// <inheritdoc />
        public override string Name
        {
            get { return "Install-PackageProvider"; }
        }

        /// <summary>
        /// The target package provider name.
        /// Though the command has a Name parameter, this is the recommended way to specify the package provider name.
        /// </summary>
        public string ProviderName { get; set; }

        /// <summary>
        /// Specifies the minimum acceptable version of the package provider to install.
        /// </summary>
        public Version MinimumVersion { get; set; }

        /// <summary>
        /// Specifies that the package provider should be installed with the specified scope.
        /// (see https://learn.microsoft.com/en-us/dotnet/api/microsoft.powershell.commands.providerscope)
        /// </summary>
        public string Scope { get; set; }

        /// <summary>
        /// Forces the command to run without asking for user confirmation.
        /// </summary>
        public bool Force { get; set; }

        /// <inheritdoc />
        public override void ProcessResult(IList<PSObject> results)
        { }

        /// <inheritdoc />
        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            // The provider name is always passed as the command's Name parameter, even when null
            // or empty.
            psCommand.AddParameter(nameof(Name), ProviderName);

            // Optional parameters are added only when set, so the command's own defaults apply
            // otherwise.
            if (MinimumVersion is not null)
            {
                psCommand.AddParameter(nameof(MinimumVersion), MinimumVersion);
            }

            if (!string.IsNullOrEmpty(Scope))
            {
                psCommand.AddParameter(nameof(Scope), Scope);
            }

            // Force is a switch parameter, so it is added without a value and only when true.
            if (Force)
            {
                psCommand.AddParameter(nameof(Force));
            }
        }
    }
}
