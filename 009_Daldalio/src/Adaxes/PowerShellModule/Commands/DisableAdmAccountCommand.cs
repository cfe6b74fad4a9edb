/*
 * Provides Disable-AdmAccount on top of the shared account-properties executor. It also defines
 * EnableAccountParameterSet, whose constructor presets the Enabled property.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System.Management.Automation;

    [Cmdlet(VerbsLifecycle.Disable, "AdmAccount", SupportsShouldProcess = true)]
    public class DisableAdmAccountCommand : SetAdmObjectPropertiesBaseCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new SetAdmAccountPropertiesCommandExecutor(this);
        }

        protected override PropertyParameterSet CreateDynamicParameters()
        {
            // Passing false presets Enabled to false. EnableAdmAccountCommand passes true to the
            // same parameter set.
            return new EnableAccountParameterSet(false);
        }
    }

    public class EnableAccountParameterSet : PropertyParameterSet
    {
        public EnableAccountParameterSet(bool enable) 
        {
            this.SetPropertyValue("Enabled", enable);
        }
    }
}
