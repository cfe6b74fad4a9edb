/*
 * Provides Enable-AdmAccount. It uses the same executor and parameter set class as
 * Disable-AdmAccount, with Enabled preset to true.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System.Management.Automation;

    [Cmdlet(VerbsLifecycle.Enable, "AdmAccount", SupportsShouldProcess = true)]
    public class EnableAdmAccountCommand : SetAdmObjectPropertiesBaseCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new SetAdmAccountPropertiesCommandExecutor(this);
        }

        protected override PropertyParameterSet CreateDynamicParameters()
        {
            return new EnableAccountParameterSet(true);
        }
    }
}
