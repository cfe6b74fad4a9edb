/*
 * Mirrors the enrollment executor with the opposite operation. It resolves -Identity as a user,
 * confirms "Disenroll" with ShouldProcess, and reopens the user by its ADsPath. It then calls
 * DisenrollUser on the self-service operations obtained for that path. No questions or answers are
 * needed. If -PassThru is set, the user is written back using the user descriptor. A
 * NotSupportedException, thrown by the direct LDAP adapter, is reported as NotImplemented without
 * a log. A COMException is reported with its ErrorRecordBuilder category and then logged.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System;
    using System.Management.Automation;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
    using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
    using Daldalio.Adaxes.PowerShellModule.Utils;

    /// <summary>
    /// Removes the password self-service enrollment of one user per pipeline record. Only a connection through the service offers password self-service.
    /// </summary>
    internal class RemoveAdmPasswordSelfServiceEnrollmentExecutor : IdentityCommandExecutor<IRemoveAdmPasswordSelfServiceEnrollment>
    {
        public RemoveAdmPasswordSelfServiceEnrollmentExecutor(IRemoveAdmPasswordSelfServiceEnrollment command)
            : base(command)
        {
        }

        public override void BeginProcessing()
        {
        }

        public override void ProcessRecord()
        {
            ADUser adUser;
            try
            {
                // An unresolvable identity throws IdentityResolvingException; only this record is
                // abandoned.
                adUser = (ADUser)FetchADEntityByIdentity(null, ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser)));
            }
            catch (IdentityResolvingException ex)
            {
                ErrorRecord errorRecord = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName),
                    ErrorCategory.InvalidArgument, this);
                Command.WriteError(errorRecord);
                return;
            }

            if (!Command.ShouldProcess(adUser.AdsPath.DN, "Disenroll"))
                return;

            using (AdsObjectAdapter objectAdapter = Connection.OpenObject(adUser.AdsPath.Path))
            {
                try
                {
                    PasswordSelfServiceOps passwordSelfServiceOps = objectAdapter.GetPasswordSelfServiceOps(adUser.AdsPath.Path);
                    // Any exception other than NotSupportedException or COMException is not caught
                    // here and leaves ProcessRecord.
                    passwordSelfServiceOps.DisenrollUser();
                    WriteLastOperationExecutionLog(objectAdapter);
                    if (Command.PassThru)
                        WriteObject(objectAdapter, ADEntityTypeDescriptor.GetTypeDescriptor(typeof(ADUser)));
                }
                catch (NotSupportedException ex)
                {
                    // No execution log is written on this path, because no operation reached the
                    // directory.
                    Command.WriteError(new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName),
                        ErrorCategory.NotImplemented, null));
                }
                catch (COMException ex)
                {
                    ErrorRecord errorRecord = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName),
                        ErrorRecordBuilder.GetErrorCategory(ex), null);
                    Command.WriteError(errorRecord);
                    WriteLastOperationExecutionLog(objectAdapter);
                }
            }
        }

        public override void EndProcessing()
        {
        }
    }
}
