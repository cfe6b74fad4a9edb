/*
 * Authorizes restoring a deleted object by requiring the caller's restore-to right for the
 * object's class on its last known parent. The same right is required on the action's target
 * container when that differs from the parent. Preprocess resolves both DNs, fetches rights for
 * them in one call, and fails the command as access denied when an entry is missing or
 * IsRestoreToGranted refuses. GetLastKnownParentDN falls back to a computed container when
 * lastKnownParent is unreadable, empty or contains the \0ADEL: marker.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Checks for <see cref="IAdmRestoreDeletedObjectAction"/> instances.
    /// </summary>
    public class RestoreDeletedObjectActionChecker : BaseCommandChecker
    {
        /// <summary>
        /// The right passed to the fetcher; the RestoreToInfo of each result is what
        /// IsRestoreToGranted evaluates.
        /// </summary>
        private const ADS_RIGHTS_ENUM RestoreToAccessRight = (ADS_RIGHTS_ENUM)0x800;

        #region Implementation of BaseCommandChecker

        /// <summary>
        /// Allows the checker to do command checks check.
        /// </summary>
        /// <param name="command">Command</param>
        /// <returns>True if command checks must be performed for the passed command, false otherwise.</returns>
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            return command.Action is IAdmRestoreDeletedObjectAction;
        }

        /// <summary>
        /// Does additional command checks.
        /// </summary>
        /// <param name="command">Command</param>
        protected override void Postprocess(ICommand command)
        {
        }

        /// <summary>
        /// Does command check check.
        /// </summary>
        /// <param name="command">Command</param>
        protected override void Preprocess(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Capacity two: the last known parent always, plus the restore-to container when it is
            // set and differs.
            var dnList = new List<DN>(2);

            DN lastKnownParentDn = GetLastKnownParentDN(command.TargetObject);
            dnList.Add(lastKnownParentDn);

            // pointerToRestoreTo is actually optional, default is lastKnownParent
            DN restoreToDn = GetRestoreToDN((IAdmRestoreDeletedObjectAction)command.Action);

            // avoid retrieving and checking same dn twice
            if (restoreToDn != null && lastKnownParentDn.Equals(restoreToDn))
            {
                restoreToDn = null;
            }

            if (restoreToDn != null)
            {
                dnList.Add(restoreToDn);
            }

            // we only need to check the restore access right on the restore to and last known parent DN
            Dictionary<DN, ObjectAccessInfo> restoreAccessInfo = ObjectAccessInfoFetcher.GetAccessInfo(
                command.TargetObject.ObjectInfo.GetServerInfo(), dnList, command.ClientContext.AccessToken, RestoreToAccessRight);

            ObjectAccessInfo parentObjectAccessInfo;
            // The last known parent is checked first, and without rights data for it the command
            // is denied.
            if (!restoreAccessInfo.TryGetValue(lastKnownParentDn, out parentObjectAccessInfo))
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            if (!IsRestoreToGranted(parentObjectAccessInfo, command.TargetObject))
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            // The restore-to container is checked only if it survived the equality test; the same
            // variable is reused for its access info.
            if (restoreToDn != null)
            {
                if (!restoreAccessInfo.TryGetValue(restoreToDn, out parentObjectAccessInfo))
                {
                    FailCommandWithAccessDenied(command);
                    return;
                }

                if (!IsRestoreToGranted(parentObjectAccessInfo, command.TargetObject))
                {
                    FailCommandWithAccessDenied(command);
                }
            }
        }

        #endregion

        private static DN GetLastKnownParentDN(IAdmObject targetObject)
        {
            string lastKnownParent;
            try
            {
                // Read through IADs.Get; any exception is swallowed and treated as having no
                // parent.
                lastKnownParent = (string) ((IADs) targetObject).Get("lastKnownParent");
                // A value containing the \0ADEL: marker is also treated as no parent, so the
                // fallback below is used instead of that DN.
                if (!string.IsNullOrEmpty(lastKnownParent) &&
                    (lastKnownParent.IndexOf("\\0ADEL:", StringComparison.Ordinal) >= 0))
                {
                    lastKnownParent = null;
                }
            }
            catch (Exception)
            {
                lastKnownParent = null;
            }

            DN lastKnownParentDN;

            if (string.IsNullOrEmpty(lastKnownParent))
            {
                var partitionDN = new DN(BackendInfo.Instance.ReplicatedPartition.PartitionDN);
                
                // In the fallback, an object under the replicated partition maps to that
                // partition's root container, and any other object maps to the DN of its own
                // partition.
                if (targetObject.ObjectInfo.DN.IsDescendantOf(partitionDN))
                {
                    lastKnownParentDN = BackendInfo.Instance.ReplicatedPartition.BuildRootContainerDN();
                }
                else
                {
                    lastKnownParentDN = AdsiHelper.GetObjectPartitionDN(
                        targetObject.ObjectInfo.DN);
                }
            }
            else
            {
                lastKnownParentDN = new DN(lastKnownParent);
            }

            return lastKnownParentDN;
        }

        private static DN GetRestoreToDN(IAdmRestoreDeletedObjectAction action)
        {
            // The target container is optional; when GetPipelined yields null, no restore-to DN is
            // returned and only the last known parent is checked.
            var targetContainer = AdsiHelper.GetPipelined((IAdmObject)action.TargetContainer, false /*forceBinding*/);

            if (targetContainer == null)
            {
                return null;
            }

            return targetContainer.ObjectInfo.DN;
        }

        private static bool IsRestoreToGranted(ObjectAccessInfo accessInfo, IAdmObject targetObject)
        {
            // The right is judged for the target object's own schema class GUID, so permissions
            // limited to other classes do not count.
            Guid childSchemaGuid = AdsiHelper.GetObjectSchemaGuid(targetObject);

            // check denials first

            if (accessInfo.RestoreToInfo.IsObjectRightDenied(childSchemaGuid))
            {
                // A denial refuses at once. Otherwise the grant check decides, and with no
                // explicit or general permission for the class it returns false too.
                return false;
            }

            // check grants

            return accessInfo.RestoreToInfo.IsObjectRightGranted(childSchemaGuid);
        }
    }
}
