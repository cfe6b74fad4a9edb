/*
 * Defines the Rename-AdmObject cmdlet. PowerShell binds Identity, Partition, NewName and PassThru
 * onto it, and each value is stored with SetParameter and read back with GetParameter under its
 * own name. CreateExecutor passes the cmdlet itself to a RenameAdmObjectCommandExecutor, so the
 * values are reachable through the explicit IIdentityCommand and IRenameAdmObjectCommand members
 * below.
 */
using System.Management.Automation;
using Daldalio.Adaxes.PowerShellModule.Core;

namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    [Cmdlet(VerbsCommon.Rename, "AdmObject", SupportsShouldProcess = true)]
    public class RenameAdmObjectCommand: OperationReasonCommandBase, IRenameAdmObjectCommand
    {
        protected override CommandExecutor CreateExecutor()
        {
            return new RenameAdmObjectCommandExecutor(this);
        }

        /// <summary>
        /// Identity binds from the pipeline or as the first positional argument, and NewName binds
        /// as the second, so "Rename-AdmObject obj newName" works without parameter names.
        /// </summary>
        [Parameter(ValueFromPipeline = true, Mandatory = true, Position = 0)]
        [ValidateNotNull]
        public object Identity
        {
            get { return GetParameter<object>("Identity", null); }
            set
            {
                SetParameter("Identity", value);
            }
        }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string Partition
        {
            get { return GetParameter<string>("Partition", null); }
            set { SetParameter("Partition", value); }
        }

        [Parameter(Mandatory = true, Position = 1)]
        [ValidateNotNullOrEmpty]
        public string NewName
        {
            get { return GetParameter<string>("NewName", null); }
            set
            {
                SetParameter("NewName", value);
            }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get { return GetParameter<SwitchParameter>("PassThru", new SwitchParameter(false)); }
            set
            {
                SetParameter("PassThru", value);
            }
        }

        object IIdentityCommand.Identity
        {
            get { return Identity; }
        }

        string IIdentityCommand.Partition
        {
            get { return Partition; }
        }

        string IRenameAdmObjectCommand.NewName
        {
            get { return NewName; }
        }

        /// <summary>
        /// The cast gives true only when -PassThru was supplied, because the fallback is a
        /// SwitchParameter built with false.
        /// </summary>
        bool IRenameAdmObjectCommand.PassThru
        {
            get { return (bool) PassThru; }
        }
    }
}
