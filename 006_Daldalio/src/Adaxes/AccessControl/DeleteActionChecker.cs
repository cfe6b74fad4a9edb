/*
 * Decides whether the caller may delete the target object, choosing between a subtree check and a
 * leaf check by the action's DeleteSubtree flag. Both paths first require a DN-based path with a
 * parent, then fetch per-DN access information for the caller's token. A subtree delete is judged
 * on the object's rights alone, while a leaf delete also passes the parent's rights to
 * AccessControlHelper.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Iads = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Credentials checker for commands representing actions of IAdmDeleteObjectAction type.
    /// </summary>
    public class DeleteActionChecker : BaseCommandChecker
    {
        /// <summary>
        /// Win32 error code used for targets with a non-DN path or no parent.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;

        /// <summary>
        /// Determines whether checker can check the specified command.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        /// <returns>
        /// <b>true</b> if checker can check the specified command; otherwise, <b>false</b>.
        /// </returns>
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            return (command.Action is Iads.IAdmDeleteObjectAction);
        }

        /// <summary>
        /// Checks if there are enough credentials to execute command.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Preprocess(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            var deleteAction = (Iads.IAdmDeleteObjectAction)command.Action;
            IAdmObject admObject = command.TargetObject.AsNonPipelined();

            // Here the result is unwilling to perform rather than access denied, since no DN-keyed
            // lookup is possible.
            if (admObject.ObjectInfo.Path.PathType != AdsPathType.DN)
            {
                FailCommand(command, new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform), null).CreateException());
                return;
            }

            // The parent is required in both branches, so an object without one cannot be deleted
            // even as a subtree.
            AdsPath parentPath = AdsiHelper.GetObjectParent(admObject.ObjectInfo.Path);
            if (parentPath == null)
            {
                FailCommand(command, new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform), null).CreateException());
                return;
            }

            IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(admObject.ObjectInfo.Path.Server);
            DN objectDN = new DN(admObject.ObjectInfo.Path.DN);

            if (deleteAction.DeleteSubtree)
            {
                ObjectAccessInfo accessInfo;
                if (!ObjectAccessInfoFetcher.GetAccessInfo(
                    serverInfo,
                    new DN[] { objectDN },
                    command.ClientContext.AccessToken,
                    Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE | Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_TREE).TryGetValue(objectDN, out accessInfo))
                {
                    // No entry with a dead object gives no such object; no entry with a live
                    // object gives access denied.
                    if (!AdsiHelper.IsAlive(admObject))
                        FailCommand(command, new NoSuchObjectExceptionBuilder(admObject.ObjectInfo.Path).CreateException());
                    else
                        FailCommandWithAccessDenied(command);
                    return;
                }

                // An explicit deny of delete on the object blocks a subtree delete, but a grant of
                // it is not required; the delete-tree right must be granted.
                if (accessInfo.DeleteObject.HasValue)
                {
                    if (accessInfo.DeleteObject.Value == Iads.AccessControl.ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY)
                    {
                        FailCommandWithAccessDenied(command);
                        return;
                    }
                }

                if (!AccessControlHelper.IsRightGranted(accessInfo.DeleteTree))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }
            }
            else
            {
                // The leaf decision takes both the parent's and the object's access info, so both
                // DNs are fetched together from the object's server with DELETE and DELETE_CHILD.
                DN parentDN = new DN(parentPath.DN);

                var accessInfos = ObjectAccessInfoFetcher.GetAccessInfo(
                    serverInfo,
                    new DN[] { objectDN, parentDN },
                    command.ClientContext.AccessToken,
                    Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE | Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD);

                ObjectAccessInfo objectAccessInfo;
                // A missing object entry fails with no such object only when the object is gone;
                // for a live object the check continues with null object info instead of failing
                // here.
                if (!accessInfos.TryGetValue(objectDN, out objectAccessInfo))
                {
                    if (!AdsiHelper.IsAlive(admObject))
                    {
                        FailCommand(command, new NoSuchObjectExceptionBuilder(admObject.ObjectInfo.Path).CreateException());
                        return;
                    }
                    objectAccessInfo = null;
                }

                ObjectAccessInfo parentAccessInfo;
                // A missing parent entry is likewise passed on as null.
                if (!accessInfos.TryGetValue(parentDN, out parentAccessInfo))
                {
                    parentAccessInfo = null;
                }

                // AccessControlHelper makes the final call from the two access infos, either of
                // which may be null, and the object itself.
                if (!AccessControlHelper.CanObjectBeDeletedAsLeaf(parentAccessInfo, objectAccessInfo, admObject))
                    FailCommandWithAccessDenied(command);
            }
        }

        /// <summary>
        /// Performs any necessary postprocecssing after command checker was executed.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Postprocess(ICommand command)
        {
        }
    }
}
