/*
 * Resolves -Identity with the descriptor the concrete cmdlet supplies and confirms with
 * ShouldProcess using the object's DN. It then reopens the object by its ADsPath and deletes it
 * with the flag chosen from -Recursive. The operation reason is set on the adapter before the
 * delete. The execution log is written after the delete, both when it returns and when it throws a
 * COMException. Each failure becomes a non-terminating error, so the pipeline continues with the
 * next record.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System.Management.Automation;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
    using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
    using Daldalio.Adaxes.PowerShellModule.Utils;

    /// <summary>
    /// Executor shared by the Remove-Adm* cmdlets: resolves -Identity as the class of the given
    /// descriptor and deletes the object, with its children when -Recursive is set.
    /// </summary>
    internal class RemoveAdmObjectBaseCommandExecutor : IdentityCommandExecutor<IRemoveAdmObjectBaseCommand>
    {
        /// <summary>
        /// Fixed per cmdlet. The resolved entity is cast to ADObject, so the descriptor's entity
        /// type must be ADObject or derive from it, or the cast throws.
        /// </summary>
        private readonly ADEntityTypeDescriptor objectTypeDescriptor;

        public RemoveAdmObjectBaseCommandExecutor(ADEntityTypeDescriptor objectTypeDescriptor, IRemoveAdmObjectBaseCommand command)
            : base(command)
        {
            this.objectTypeDescriptor = objectTypeDescriptor;
        }

        public override void BeginProcessing()
        {
        }

        public override void ProcessRecord()
        {
            ADObject obj;
            try
            {
                obj = (ADObject)FetchADEntityByIdentity(null, objectTypeDescriptor);
            }
            catch (IdentityResolvingException ex)
            {
                ErrorRecord errorRecord = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName),
                    ErrorCategory.InvalidArgument, this);
                Command.WriteError(errorRecord);
                return;
            }

            if (!Command.ShouldProcess(obj.AdsPath.DN, "Remove"))
                return;

            // Without -Recursive only a leaf is deleted, so a container with children fails and
            // the error is reported for this record.
            ADM_DELETEOBJECTFLAGS_ENUM flags = Command.Recursive
                ? ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE
                : ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_LEAF;
            using (AdsObjectAdapter objectAdapter = Connection.OpenObject(obj.AdsPath.Path))
            {
                try
                {
                    // The reason is attached before DeleteObject so that it belongs to this delete
                    // call.
                    SetNextOperationReason(objectAdapter);
                    objectAdapter.DeleteObject(flags);
                    WriteLastOperationExecutionLog(objectAdapter);
                }
                catch (COMException ex)
                {
                    ErrorRecord errorRecord = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName),
                        ErrorRecordBuilder.GetErrorCategory(ex), null);
                    Command.WriteError(errorRecord);
                    // Both branches write the execution log, so the log follows the delete whether
                    // it returned or threw.
                    WriteLastOperationExecutionLog(objectAdapter);
                }
            }
        }

        public override void EndProcessing()
        {
        }
    }
}
