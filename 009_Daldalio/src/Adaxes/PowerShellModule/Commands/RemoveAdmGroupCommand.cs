/*
 * Defines the cmdlet that deletes groups, passing the ADGroup type descriptor to the shared
 * removal executor. Only Partition is added as an optional parameter that cannot be empty.
 * Recursive has no Parameter attribute here, so it keeps the base default of not present.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Strings = Daldalio.Adaxes.PowerShellModule.Resources.Strings;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet(VerbsCommon.Remove, AdmConstants.AdmGroupNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveAdmGroupCommand : RemoveAdmObjectBaseCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new RemoveAdmObjectBaseCommandExecutor(ADEntityTypeDescriptor.GetTypeDescriptor(typeof (ADGroup)), this);
        }

        #region Parameters

        #region Partition

        [Parameter]
        [ValidateNotNullOrEmpty]
        public override string Partition
        {
            get { return base.Partition; }
            set { base.Partition = value; }
        }

        #endregion Partition

        #endregion Parameters
    }
}
