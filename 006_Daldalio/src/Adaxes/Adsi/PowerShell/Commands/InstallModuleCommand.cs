/*
 * Describes an Install-Module call built from the settable properties. Unlike the optional
 * filters, the module name is always passed, and the cmdlet's output is discarded.
 */
namespace Daldalio.Adaxes.Adsi.PowerShell.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;

    internal class InstallModuleCommand : PowerShellCommand
    {
        public string ModuleName { get; set; }

        public Version MinimumVersion { get; set; }

        public Version RequiredVersion { get; set; }

        public string Scope { get; set; }

        public bool Force { get; set; }

        public override string Name
        {
            get { return "Install-Module"; }
        }

        /// <summary>
        /// Output is ignored. Success is judged only by the executor, which throws the first record
        /// it finds on the error stream.
        /// </summary>
        public override void ProcessResult(IList<PSObject> results)
        {
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            // Added unconditionally, so a null or empty ModuleName is passed to the cmdlet
            // unchecked.
            psCommand.AddParameter("Name", ModuleName);

            if (MinimumVersion != null)
            {
                psCommand.AddParameter("MinimumVersion", MinimumVersion);
            }

            if (RequiredVersion != null)
            {
                psCommand.AddParameter("RequiredVersion", RequiredVersion);
            }

            if (!string.IsNullOrEmpty(Scope))
            {
                psCommand.AddParameter("Scope", Scope);
            }

            // Added as a bare switch with no value, and only when true.
            if (Force)
            {
                psCommand.AddParameter("Force");
            }
        }
    }
}
