/*
 * Runs the shared per-record flow for cmdlets that act on a user's account tokens. ProcessRecord
 * resolves the Identity parameter to an ADUser and asks the subclass through ShouldProcess whether
 * to go on. It then opens that user's directory object through the lazily created Connection,
 * attaches the operation reason and hands the token operations to ProcessRecordCore. Resolution
 * and COM failures are reported as non-terminating errors, so the pipeline moves on to the next
 * input. BeginProcessing and EndProcessing do nothing.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System.Management.Automation;
    using System.Runtime.InteropServices;

    using Daldalio.Adaxes.AccessControl;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
    using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
    using Daldalio.Adaxes.PowerShellModule.Utils;

    /// <summary>
    /// T must be a reference type implementing IIdentityCommand, because ProcessRecord reads
    /// Command.Identity.
    /// </summary>
    internal abstract class AccountTokenCommandExecutorBase<T> : IdentityCommandExecutor<T> where T : class, IIdentityCommand
    {
        protected AccountTokenCommandExecutorBase(T command)
            : base(command)
        {
        }

        public override void BeginProcessing()
        {
        }

        public override void ProcessRecord()
        {
            // A null Identity ends the record quietly, with no error written.
            if (Command.Identity == null)
            {
                return;
            }

            ADEntityTypeDescriptor typeDescriptor = ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser));
            ADUser adUser;

            try
            {
                adUser = (ADUser)FetchADEntityByIdentity(null, typeDescriptor);
            }
            catch (IdentityResolvingException ex)
            {
                // A failed lookup is reported as InvalidArgument with this executor as the target
                // object, and the record is skipped before any directory object is opened.
                ErrorRecord errorRecord = new ErrorRecord(
                    ex,
                    BuildErrorId(ProcessRecordOperationName),
                    ErrorCategory.InvalidArgument,
                    this);

                Command.WriteError(errorRecord);
                return;
            }

            // Subclasses decide here whether to act on the resolved user. Returning false skips
            // the record without writing anything.
            if (!ShouldProcess(adUser))
            {
                return;
            }

            // The using block disposes the adapter after the record, including when a COM error is
            // caught.
            using (AdsObjectAdapter objectAdapter = Connection.OpenObject(adUser.AdsPath.Path))
            {
                try
                {
                    IAccountTokenOps tokenOps = objectAdapter.GetAccountTokenOps();

                    // The reason is attached before ProcessRecordCore runs, so the token operation
                    // that follows is the one that carries it. Nothing is attached when the
                    // command has no reason.
                    SetNextOperationReason(objectAdapter);

                    ProcessRecordCore(tokenOps);
                }
                catch (COMException ex)
                {
                    // The error category comes from the COM exception, and the error has no target
                    // object. Exceptions other than COMException are not caught here and reach
                    // BaseCommand.ProcessRecord instead.
                    ErrorRecord errorRecord = new ErrorRecord(
                        ex,
                        BuildErrorId(ProcessRecordOperationName),
                        ErrorRecordBuilder.GetErrorCategory(ex),
                        null);

                    Command.WriteError(errorRecord);

                    // After the error is written, the execution log of the last operation on this
                    // object is written to the command.
                    WriteLastOperationExecutionLog(objectAdapter);
                }
            }
        }

        public override void EndProcessing()
        {
        }

        protected abstract bool ShouldProcess(ADUser obj);

        /// <summary>
        /// Receives the token operations of the resolved user's object, with any operation reason
        /// already attached.
        /// </summary>
        protected abstract void ProcessRecordCore(IAccountTokenOps tokenOps);
    }
}
