/*
 * Provides Clear-AdmAccountExpiration, which reuses the account-properties executor. Its dynamic
 * parameter set presets the account expiration date to null.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System.Management.Automation;

    [Cmdlet(VerbsCommon.Clear, "AdmAccountExpiration", SupportsShouldProcess = true)]
    public class ClearAdmAccountExpirationCommand : SetAdmObjectPropertiesBaseCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new SetAdmAccountPropertiesCommandExecutor(this);
        }

        protected override PropertyParameterSet CreateDynamicParameters()
        {
            return new ClearAdmAccountExpirationParameterSet();
        }
    }

    public class ClearAdmAccountExpirationParameterSet : PropertyParameterSet
    {
        public ClearAdmAccountExpirationParameterSet() 
        { 
            // A null AccountExpirationDate is the preset value that this cmdlet hands to the
            // shared executor through the parameter set.
            this.SetPropertyValue("AccountExpirationDate", null);
        }
    }
}
