/*
 * Resolves -Identity as a generic directory object and confirms with ShouldProcess. It then builds
 * the new RDN from the attribute type of the DN's leaf and -NewName. The rename is a MoveHere on
 * the object's own parent container, so the object stays in place and only its name changes. The
 * reason is set on the parent adapter, and the execution log is read from it rather than from the
 * moved object. A COMException is written as an error and the log still follows.
 */
namespace Daldalio.Adaxes.PowerShellModule.Commands
{
    using System.Management.Automation;
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Ldap;
    using Daldalio.Adaxes.PowerShellModule.Directory;
    using Daldalio.Adaxes.PowerShellModule.Directory.IdentityResolvers;
    using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;
    using Daldalio.Adaxes.PowerShellModule.Utils;

    /// <summary>
    /// Renames one directory object per pipeline record: the object is moved within its own parent
    /// under a new relative name that keeps the naming attribute of the old one.
    /// </summary>
    internal class RenameAdmObjectCommandExecutor : IdentityCommandExecutor<IRenameAdmObjectCommand>
    {
        public RenameAdmObjectCommandExecutor(IRenameAdmObjectCommand command)
            : base(command)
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
                ErrorRecord errorRecord = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName),
                    ErrorCategory.InvalidArgument, this);
                Command.WriteError(errorRecord);
                return;
            }

            if (!Command.ShouldProcess(obj.AdsPath.DN, "Rename"))
                return;

            // For example CN=John,OU=Sales with NewName "Jack" becomes CN=Jack,OU=Sales.
            var dn = new DN(obj.AdsPath.DN);
            string newRdn = new Rdn(dn.Leaf.Type, Command.NewName).ToString();
            // The parent container is opened by its DN string. The move is issued on this adapter,
            // which is why the reason and the log use it.
            using (AdsObjectAdapter parentAdapter = Connection.OpenObject(dn.Parent.ToString()))
            {
                try
                {
                    SetNextOperationReason(parentAdapter);
                    // MoveHere returns an adapter for the object under its new name; on an LDAP
                    // connection this is another LdapObjectAdapter on the same connection.
                    AdsObjectAdapter renamed = (AdsObjectAdapter)parentAdapter.MoveHere(obj.AdsPath.ToString(), newRdn);
                    // The returned adapter is disposed on its own, before the parent, once the log
                    // and the pass-through write are done.
                    using (renamed)
                    {
                        WriteLastOperationExecutionLog(parentAdapter);
                        if (Command.PassThru)
                            WriteObject(renamed, ADEntityTypeDescriptor.ADObjectTypeDescriptor);
                    }
                }
                catch (COMException ex)
                {
                    ErrorRecord errorRecord = new ErrorRecord(ex, BuildErrorId(ProcessRecordOperationName),
                        ErrorRecordBuilder.GetErrorCategory(ex), null);
                    Command.WriteError(errorRecord);
                    WriteLastOperationExecutionLog(parentAdapter);
                }
            }
        }

        public override void EndProcessing()
        {
        }
    }
}
