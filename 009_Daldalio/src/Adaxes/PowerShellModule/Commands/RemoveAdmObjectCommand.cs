/*
 * Defines the general object removal cmdlet, passing the ADObject type descriptor to the shared
 * removal executor. Unlike the computer and group cmdlets, it offers both Partition, which cannot
 * be empty, and Recursive as parameters. Both overrides only add attributes and pass values
 * straight through to the base storage.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Strings = Daldalio.Adaxes.PowerShellModule.Resources.Strings;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet(VerbsCommon.Remove, AdmConstants.AdmObjectNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveAdmObjectCommand : RemoveAdmObjectBaseCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new RemoveAdmObjectBaseCommandExecutor(ADEntityTypeDescriptor.GetTypeDescriptor(typeof (ADObject)), this);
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

        #region Recursive

        /// <summary>
        /// Offered as a switch here; when left out, it reads as false from the base default.
        /// </summary>
        [Parameter]
        public override SwitchParameter Recursive
        {
            get { return base.Recursive; }
            set { base.Recursive = value; }
        }

        #endregion Recursive

        #endregion Parameters
    }
}
