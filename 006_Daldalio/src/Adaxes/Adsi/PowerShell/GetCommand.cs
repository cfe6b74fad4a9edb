/*
 * Builds a Get-Command call that looks up commands by name and module, and each output object is
 * kept as a CommandResult.
 */
using System.Management.Automation;

namespace Daldalio.Adaxes.Adsi.PowerShell
{
    internal class GetCommand : GetPowerShellCommand<CommandResult>
    {
        public string CmdletName { get; set; }

        public string Module { get; set; }

        public string[] Params { get; set; }

        public override string Name
        {
            get { return "Get-Command"; }
        }

        protected override void AddPSCommandParameters(PSCommand psCommand)
        {
            psCommand.AddParameter("Name", CmdletName);
            psCommand.AddParameter("Module", Module);

            // Name and Module are passed even when null, but ParameterName is added only when
            // Params is set.
            if (Params != null)
            {
                psCommand.AddParameter("ParameterName", Params);
            }
        }
    }
}
