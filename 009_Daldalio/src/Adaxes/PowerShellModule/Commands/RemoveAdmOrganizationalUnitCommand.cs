/*
 * Defines the cmdlet that deletes organizational units, passing the ADOrganizationalUnit type
 * descriptor to the shared removal executor. Like the general object cmdlet, it offers Partition,
 * which cannot be empty, and an optional Recursive switch, both stored by the base class. Its
 * parameters therefore match those of RemoveAdmObjectCommand.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Strings = Daldalio.Adaxes.PowerShellModule.Resources.Strings;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet(VerbsCommon.Remove, AdmConstants.AdmOrganizationalUnitNoun, 
        SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveAdmOrganizationalUnitCommand : RemoveAdmObjectBaseCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new RemoveAdmObjectBaseCommandExecutor(ADEntityTypeDescriptor.GetTypeDescriptor(typeof (ADOrganizationalUnit)), 
                this);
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
        /// Passes the switch straight through to base storage, where it is false unless given.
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
