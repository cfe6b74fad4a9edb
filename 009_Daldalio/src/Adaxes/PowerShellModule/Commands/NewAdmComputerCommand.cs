/*
 * Defines New-AdmComputer as a NewAdmObjectBaseCommand for ADComputer objects. It supplies the
 * computer-specific executor and the NewAdmComputerParameterSet that the base class caches and
 * offers as dynamic parameters.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Represents 'New-AdmComputer' command.
    /// </summary>
    [Cmdlet(VerbsCommon.New, "AdmComputer", SupportsShouldProcess = true)]
    public class NewAdmComputerCommand : NewAdmObjectBaseCommand<ADComputer>
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new NewAdmComputerCommandExecutor(this);
        }

        protected override NewAdmObjectBaseParameterSet CreateDynamicParameters()
        {
            return new NewAdmComputerParameterSet();
        }
    }
}
