/*
 * Defines New-AdmGroup as a NewAdmObjectBaseCommand for ADGroup objects. It supplies the group
 * executor and the NewAdmGroupParameterSet that the base class caches and offers as dynamic
 * parameters.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    /// <summary>
    /// Represents 'New-AdmGroup' command.
    /// </summary>
    [Cmdlet(VerbsCommon.New, "AdmGroup", SupportsShouldProcess = true)]
    public class NewAdmGroupCommand : NewAdmObjectBaseCommand<ADGroup>
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new NewAdmGroupCommandExecutor(this);
        }

        protected override NewAdmObjectBaseParameterSet CreateDynamicParameters()
        {
            return new NewAdmGroupParameterSet();
        }
    }
}
