/*
 * Moves a directory object under a new parent for a PowerShell cmdlet, and reports each failure as
 * a non-terminating error so the pipeline continues. ProcessRecord resolves the source object,
 * confirms through ShouldProcess, and then picks a connection. With TargetServer it opens a new
 * connection to that server and adds delegation; otherwise it reuses the current connection. It
 * resolves the target parent over that connection, opens it, sets the operation reason, calls
 * MoveHere, and writes the execution log whether the move succeeds or fails with a COM error.
 * BeginProcessing and EndProcessing do nothing.
 */
using System.Management.Automation;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
using Daldalio.Adaxes.PowerShellModule.Resources;
using Daldalio.Adaxes.PowerShellModule.Utils;


namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    internal class MoveAdmObjectCommandExecutor : IdentityCommandExecutor<IMoveAdmObjectCommand>
    {
        public MoveAdmObjectCommandExecutor(IMoveAdmObjectCommand command) : base(command)
        {
        }

        public override void BeginProcessing()
        {
        }

        public override void ProcessRecord()
        {
            ADObject obj;

            try
            {
                obj = (ADObject)FetchADEntityByIdentity(null, ADEntityTypeDescriptor.ADObjectTypeDescriptor);
            }
            catch (IdentityResolvingException ex)
            {
                // A failed lookup becomes an ObjectNotFound error and ends only this record;
                // nothing is thrown.
                ErrorRecord err = ErrorRecordBuilder.Build(ex, GetType(), ProcessRecordOperationName,
                    "IdentityNotResolved", ErrorCategory.ObjectNotFound, null);
                Command.WriteError(err);
                return;
            }

            // Declining here, for example under -WhatIf, returns before any server connection or
            // target lookup.
            if (!Command.ShouldProcess(obj.AdsPath.DN, "Move"))
                return;

            AdsConnection connection;
            ADS_AUTHENTICATION_ENUM authFlag;
            AdsPath destPath;

            if (!string.IsNullOrEmpty(Command.TargetServer))
            {
                connection = Connection.CreateConnectionToAnotherServer(Command.TargetServer);

                // ADS_USE_DELEGATION lets ADSI pass the caller's credentials beyond the target
                // server.
                authFlag = ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION |
                    ADS_AUTHENTICATION_ENUM.ADS_USE_DELEGATION;

                // The path keeps the source namespace and distinguished name but names the source
                // connection's DNS host, so the target server is told where the object lives.
                destPath = new AdsPath(obj.AdsPath.Namespace, Connection.RootDse.DnsHostName, obj.AdsPath.Path);
            }
            else
            {
                connection = Connection;
                destPath = obj.AdsPath;
                authFlag = ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION;
            }

            ADObject targetParent;

            try
            {
                // The parent is resolved over the chosen connection, so with TargetServer it must
                // exist on that server.
                targetParent = (ADObject)IdentityResolver.ResolveIdentity(
                    new IdentityResolvingContext(
                        connection,
                        Command.TargetPath,
                        ADEntityTypeDescriptor.ADObjectTypeDescriptor));
            }
            catch (IdentityResolvingException ex)
            {
                ErrorRecord err = ErrorRecordBuilder.Build(ex, GetType(), ProcessRecordOperationName,
                    "TargetObjectNotResolved", ErrorCategory.ObjectNotFound, null);
                Command.WriteError(err);
                return;
            }

            using (AdsObjectAdapter parentAdapter = connection.OpenObject(targetParent.AdsPath.Path, (int)authFlag))
            {
                try
                {
                    SetNextOperationReason(parentAdapter);

                    // A null new name keeps the object's current relative name; the returned
                    // adapter is the moved object and is disposed by the using block.
                    AdsObjectAdapter copy = (AdsObjectAdapter)parentAdapter.MoveHere(destPath.ToString(), null);
                    using (copy)
                    {
                        WriteLastOperationExecutionLog(parentAdapter);
                        if (Command.PassThru)
                            WriteObject(copy, ADEntityTypeDescriptor.ADObjectTypeDescriptor);
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // COM failures from setting the reason or moving become errors, and the log is
                    // still written so the server's record of the failed attempt is shown.
                    ErrorRecord err = ErrorRecordBuilder.Build(ex, GetType(), ProcessRecordOperationName,
                        "FailedMoveObject");
                    Command.WriteError(err);
                    WriteLastOperationExecutionLog(parentAdapter);
                }
            }
        }

        public override void EndProcessing()
        {
        }
    }
}
