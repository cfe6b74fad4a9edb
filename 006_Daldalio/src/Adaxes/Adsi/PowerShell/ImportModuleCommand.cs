/*
 * Runs Import-Module with the module name given at construction, and the command's output is
 * discarded.
 */
using System.Collections.Generic;
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal class ImportModuleCommand : PowerShellCommand
    {
        private readonly string moduleName;

        public ImportModuleCommand(string moduleName)
        {
            this.moduleName = moduleName;
        }

        /// <summary>
        /// Ignores whatever the command returns, including null.
        /// </summary>
        public override void ProcessResult(IList<PSObject> results)
        {
        }

        #region PowerShellCommand

        public override string Name
        {
            get
            {
                return "Import-Module";
            }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            psCommand.AddParameter("Name", moduleName);
        }
        #endregion

    }
}
