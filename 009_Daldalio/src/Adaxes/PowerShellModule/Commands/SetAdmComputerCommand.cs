/*
 * Defines the Set-AdmComputer cmdlet with ShouldProcess support. The base command obtains the
 * computer executor and parameter set from the two factory overrides.
 */
using System.Management.Automation;

using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet("Set", "AdmComputer", SupportsShouldProcess = true)]
    public class SetAdmComputerCommand : SetAdmObjectBaseCommand<ADComputer>
    {
        #region Overrides
        /// <summary>
        /// The executor casts DynamicParameters to SetAdmComputerParameterSet, so it must stay
        /// paired with CreateDynamicParameters.
        /// </summary>
        protected override CommandExecutor CreateExecutor()
        {
            return new SetAdmComputerCommandExecutor(this);
        }

        protected override PropertyParameterSet CreateDynamicParameters()
        {
            return new SetAdmComputerParameterSet();
        }
        #endregion
    }
}
