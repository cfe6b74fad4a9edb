/*
 * Defines the Set-AdmGroup cmdlet with ShouldProcess support. It uses the generic object executor
 * directly with the ADGroup type descriptor and takes SetAdmGroupParameterSet as its dynamic
 * parameters.
 */
using System.Management.Automation;

using Daldalio.Adaxes.PowerShellModule.Core;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    // Class does not override Equals because it does not use due to reference implementation 
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2218:OverrideGetHashCodeOnOverridingEquals", Justification = "Reference implementation")]
    [Cmdlet("Set", "AdmGroup", SupportsShouldProcess = true)]
    public class SetAdmGroupCommand : SetAdmObjectBaseCommand<ADGroup>
    {
        #region Overrides
        /// <summary>
        /// Unlike the computer command, no executor subclass is created, so group changes come only
        /// from the base modification logic.
        /// </summary>
        protected override CommandExecutor CreateExecutor()
        {
            return new SetAdmObjectBaseCommandExecutor(
                    (ADObjectTypeDescriptor)ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADGroup)), this);
        }

        protected override PropertyParameterSet CreateDynamicParameters()
        {
            return new SetAdmGroupParameterSet();
        }
        #endregion Overrides
    }
}
