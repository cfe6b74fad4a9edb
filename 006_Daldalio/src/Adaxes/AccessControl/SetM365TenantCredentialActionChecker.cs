/*
 * Allows "set credential" operations on a directory object only when the caller can write a
 * specific property on the target. CanCheck picks the commands this checker handles, and
 * Preprocess looks up the caller's write-property access on the target and fails the command with
 * access denied otherwise; Postprocess does nothing.
 */
using System;
using System.IO;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
    public class SetM365TenantCredentialActionChecker : BaseCommandChecker
    {
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            return ((IAdmAction)command.Action).IsOperationOfType((IAdmTop)command.TargetObject, "set credential");
        }

        protected override void Preprocess(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            IAdmObject nonPipelinedAdmObject = command.TargetObject.AsNonPipelined();
            DN target = new DN(nonPipelinedAdmObject.ObjectInfo.Path.DN);
            ObjectAccessInfo accessInfo;
            // Access is fetched for just the target DN, using the client's token and
            // write-property rights; no entry for the target means denial, and the property check
            // is skipped.
            if (!ObjectAccessInfoFetcher.GetAccessInfo(ServerInfoFactory.GetServerInfo(nonPipelinedAdmObject.ObjectInfo.Path.Server), new DN[]
            {
                target
            }, command.ClientContext.AccessToken, ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP).TryGetValue(target, out accessInfo))
            {
                BaseCommandChecker.FailCommandWithAccessDenied(command);
                return;
            }
            // An entry alone isn't enough: adm-LocalDataStorageId must be writable according to
            // it.
            if (!AccessControlHelper.CanPropertyBeWritten("adm-LocalDataStorageId", accessInfo))
            {
                BaseCommandChecker.FailCommandWithAccessDenied(command);
            }
        }

        protected override void Postprocess(ICommand command)
        {
        }
    }
}
