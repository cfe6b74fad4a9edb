/*
 * Decides whether the caller's access token allows a move of a directory object, or a rename made
 * either through a copy-move action or through a set-properties action that touches the name
 * property. Preprocess builds a CommandProcessingContext in CreateContext, fills it with per-DN
 * access information from ObjectAccessInfoFetcher, and then applies the name-change check and,
 * when there is a destination container, the move check. The helpers report a problem by failing
 * the command rather than throwing, and Preprocess reads the command state between steps to stop
 * once a failure has been recorded. Copies are refused outright; only moves and renames can pass.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Iads = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Credentials checker for commands representing actions of IAdmCopyMoveAction type
    /// or renaming actions (IAdmSetPropertiesAction).
    /// </summary>
    public class CopyMoveActionChecker : BaseCommandChecker
    {
        /// <summary>
        /// Win32 error code, turned into an HRESULT through ComHresult.FromWin32, used when the
        /// target path is not DN-based or has no parent.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;
        /// <summary>
        /// Requested for the destination container on both move paths; in the cross-domain path it
        /// is the only right asked for on the container.
        /// </summary>
        private const Iads.AccessControl.ADS_RIGHTS_ENUM MoveToContainerRight = (Iads.AccessControl.ADS_RIGHTS_ENUM)0x200;
        /// <summary>
        /// Requested for the object being moved; in the cross-domain path it replaces the broader
        /// same-domain mask, with WRITE_PROP added only when the name changes.
        /// </summary>
        private const Iads.AccessControl.ADS_RIGHTS_ENUM MoveObjectRight = (Iads.AccessControl.ADS_RIGHTS_ENUM)0x400;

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

            // Any copy-move action is accepted here, copies included; CreateContext later fails
            // those that are not moves.
            var copyMoveAction = command.Action as Iads.IAdmCopyMoveAction;
            if (copyMoveAction != null)
                return true;

            // A set-properties action counts as a rename only when the target is bound and its
            // property list has a cached entry for name; other property edits are not claimed by
            // this checker.
            var setPropsAction = command.Action as Iads.IAdmSetPropertiesAction;
            if (setPropsAction != null &&
                command.TargetObject.ObjectInfo.Bound &&
                AdmPropertyList.IsEntryInCache(setPropsAction.PropertyList, "name"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if there are enough credentials to execute command.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Preprocess(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            CommandProcessingContext context = CreateContext(command);
            // CreateContext returns null on each path where it fails the command, so processing
            // must end here once the command is in the failed-no-continue state.
            if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
                return;

            // A null destination means a rename in place, which needs write-property information
            // on the object only; otherwise both the object and the container need access
            // information.
            if (context.TargetContainer == null)
                GetAccessInfoForRenaming(context);
            else
                GetAccessInfoForMoving(context);

            // The access-info helpers fail the command when an entry is missing and leave the
            // matching context field unset, so this check keeps the later steps from reading it.
            if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
                return;

            // The name check runs first and applies to moves as well, so a move that also sets
            // NewName must pass both checks.
            if (context.IsNameBeingChanged && !AccessControlHelper.CanNamePropertiesBeChanged(context.TargetObjectAccessInfo, context.TargetObject))
            {
                FailCommandWithAccessDenied(command);
                return;
            }

            // For a pure rename there is no container, so passing the name check is enough.
            if (context.TargetContainer != null && !CanObjectBeMove(context))
                FailCommandWithAccessDenied(command);
        }

        /// <summary>
        /// Performs any necessary postprocecssing after command checker was executed.
        /// </summary>
        /// <param name="command">Command for checking.</param>
        protected override void Postprocess(ICommand command)
        {
        }

        /// <summary>
        /// Returns a filled context, or null after failing the command when the action is a copy,
        /// is of another type, or targets an object whose path is not DN-based or has no parent.
        /// </summary>
        private static CommandProcessingContext CreateContext(ICommand command)
        {
            var context = new CommandProcessingContext(command);
            context.TargetObject = command.TargetObject.AsNonPipelined();

            var copyMoveAction = command.Action as Iads.IAdmCopyMoveAction;
            var setPropsAction = command.Action as Iads.IAdmSetPropertiesAction;

            if (copyMoveAction != null)
            {
                if (copyMoveAction.TargetContainer != null)
                    context.TargetContainer = ((IAdmObject)copyMoveAction.TargetContainer).AsNonPipelined();
                // For copy-move a rename is implied only by a non-empty NewName; null and empty
                // both mean the name stays.
                context.IsNameBeingChanged = !string.IsNullOrEmpty(copyMoveAction.NewName);
                // Copy (Move false) is refused here, after the container and name flag were set,
                // so no access lookup is made for copies.
                if (!copyMoveAction.Move)
                {
                    FailCommandWithAccessDenied(command);
                    return null;
                }
            }
            else if (setPropsAction != null)
            {
                // A set-properties action that reaches this checker always changes the name,
                // because CanCheck admits it only when name is in its property list.
                context.TargetContainer = null;
                context.IsNameBeingChanged = true;
            }
            else
            {
                FailCommandWithAccessDenied(command);
                return null;
            }

            // Access information is keyed by DN, so a target addressed another way gets the
            // unwilling-to-perform error rather than an access check.
            if (context.TargetObject.ObjectInfo.Path.PathType != AdsPathType.DN)
            {
                FailCommand(command, new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform), null).CreateException());
                return null;
            }

            // An object with no parent gets the same unwilling-to-perform error.
            if (AdsiHelper.GetObjectParent(context.TargetObject.ObjectInfo.Path) == null)
            {
                FailCommand(command, new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform), null).CreateException());
                return null;
            }

            context.TargetObjectDN = new DN(context.TargetObject.ObjectInfo.Path.DN);
            if (context.TargetContainer != null)
            {
                if (context.TargetContainer.ObjectInfo.Path.PathType == AdsPathType.DN)
                {
                    context.TargetContainerDN = new DN(context.TargetContainer.ObjectInfo.Path.DN);
                }
                else
                {
                    // A destination given by a non-DN path is resolved by reading its
                    // distinguishedName attribute, so the lookups below can still key it by DN.
                    context.TargetContainerDN = new DN((string)((Iads.IADs)context.TargetContainer).Get("distinguishedName"));
                }
            }

            return context;
        }

        /// <summary>
        /// Asks only for WRITE_PROP on the object; if the returned map has no entry for its DN, the
        /// command fails with access denied.
        /// </summary>
        private static void GetAccessInfoForRenaming(CommandProcessingContext context)
        {
            IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(context.TargetObject.ObjectInfo.Path.Server);

            ObjectAccessInfo accessInfo;
            var splitAccessInfos = ObjectAccessInfoFetcher.GetAccessInfo(
                serverInfo,
                new[] { context.TargetObjectDN },
                context.Command.ClientContext.AccessToken,
                Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP);
            if (!splitAccessInfos.TryGetValue(context.TargetObjectDN, out accessInfo))
            {
                AdsiHelper.IsAlive(context.TargetObject);
                FailCommandWithAccessDenied(context.Command);
                return;
            }

            context.TargetObjectAccessInfo = accessInfo;
        }

        /// <summary>
        /// Fills both access infos for a move. When the object and container resolve to the same
        /// domain, one fetch on the object's server covers both DNs; otherwise each DN is fetched
        /// from its own server with its own mask, and the container entry is merged into the
        /// object's result map.
        /// </summary>
        private static void GetAccessInfoForMoving(CommandProcessingContext context)
        {
            IDirectoryServerInfo serverInfo = ServerInfoFactory.GetServerInfo(context.TargetObject.ObjectInfo.Path.Server);
            Dictionary<DN, ObjectAccessInfo> splitAccessInfos;
            ObjectAccessInfo accessInfo;

            // Domains are compared ordinally and ignoring case, so domain strings that differ only
            // in letter case take the single-fetch path.
            if (StringComparer.OrdinalIgnoreCase.Equals(
                AdsiHelper.GetObjectDomain(context.TargetObjectDN),
                AdsiHelper.GetObjectDomain(context.TargetContainerDN)))
            {
                Iads.AccessControl.ADS_RIGHTS_ENUM rights = Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CONTROL_ACCESS | MoveToContainerRight | MoveObjectRight;
                if (context.IsNameBeingChanged)
                    rights |= Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP;

                splitAccessInfos = ObjectAccessInfoFetcher.GetAccessInfo(
                    serverInfo,
                    new[] { context.TargetObjectDN, context.TargetContainerDN },
                    context.Command.ClientContext.AccessToken,
                    rights);
            }
            else
            {
                Iads.AccessControl.ADS_RIGHTS_ENUM rights = MoveObjectRight;
                if (context.IsNameBeingChanged)
                    rights |= Iads.AccessControl.ADS_RIGHTS_ENUM.ADS_RIGHT_DS_WRITE_PROP;

                splitAccessInfos = ObjectAccessInfoFetcher.GetAccessInfo(
                    serverInfo,
                    new[] { context.TargetObjectDN },
                    context.Command.ClientContext.AccessToken,
                    rights);

                // The container may live on another server, so its server info comes from the
                // container path, not the object path.
                var parentContainerAccessInfos = ObjectAccessInfoFetcher.GetAccessInfo(
                    ServerInfoFactory.GetServerInfo(context.TargetContainer.ObjectInfo.Path.Server),
                    new[] { context.TargetContainerDN },
                    context.Command.ClientContext.AccessToken,
                    MoveToContainerRight);

                // If the container lookup has no entry, nothing is merged and the container check
                // below reports the failure.
                if (parentContainerAccessInfos.ContainsKey(context.TargetContainerDN))
                    splitAccessInfos.Add(context.TargetContainerDN, parentContainerAccessInfos[context.TargetContainerDN]);
            }

            // A missing object entry is reported as no such object when IsAlive says the object is
            // gone, and as access denied otherwise; the container is then not examined.
            if (!splitAccessInfos.TryGetValue(context.TargetObjectDN, out accessInfo))
            {
                if (!AdsiHelper.IsAlive(context.TargetObject))
                    FailCommand(context.Command, new NoSuchObjectExceptionBuilder(context.TargetObject.ObjectInfo.Path).CreateException());
                else
                    FailCommandWithAccessDenied(context.Command);
                return;
            }
            context.TargetObjectAccessInfo = accessInfo;

            // Same split for the container: gone gives no such object for the container path,
            // alive gives access denied.
            if (!splitAccessInfos.TryGetValue(context.TargetContainerDN, out accessInfo))
            {
                if (!AdsiHelper.IsAlive(context.TargetContainer))
                    FailCommand(context.Command, new NoSuchObjectExceptionBuilder(context.TargetContainer.ObjectInfo.Path).CreateException());
                else
                    FailCommandWithAccessDenied(context.Command);
                return;
            }
            context.TargetContainerAccessInfo = accessInfo;
        }

        /// <summary>
        /// Allows a move only when the object's Move permission is present and not a deny, and the
        /// container's MoveToInfo neither denies nor fails to grant the object's schema class GUID.
        /// Example: Move allowed but MoveTo granted on the container only for some other class GUID
        /// returns false at the grant check.
        /// </summary>
        private static bool CanObjectBeMove(CommandProcessingContext context)
        {
            // An absent Move value counts as not allowed, not as a neutral result.
            if (!context.TargetObjectAccessInfo.Move.HasValue)
                return false;
            if (context.TargetObjectAccessInfo.Move.Value == Iads.AccessControl.ADM_PERMISSION_TYPE_ENUM.ADM_PERMISSION_TYPE_DENY)
                return false;

            // The container right is judged per class of the object being moved, so the schema
            // GUID is read from the target; a deny for that GUID wins over any grant.
            var schemaGuid = AdsiHelper.GetObjectSchemaGuid(context.TargetObject);
            if (context.TargetContainerAccessInfo.MoveToInfo.IsObjectRightDenied(schemaGuid))
                return false;
            if (!context.TargetContainerAccessInfo.MoveToInfo.IsObjectRightGranted(schemaGuid))
                return false;

            return true;
        }

        /// <summary>
        /// Mutable state passed between CreateContext, the access-info helpers and CanObjectBeMove;
        /// its fields are filled in that order, and the access-info fields stay null when a helper
        /// fails the command.
        /// </summary>
        private class CommandProcessingContext
        {
            private readonly ICommand command;
            private IAdmObject targetObject;
            private IAdmObject targetContainer;
            private DN targetObjectDN;
            private DN targetContainerDN;
            private bool isNameBeingChanged;
            private ObjectAccessInfo targetObjectAccessInfo;
            private ObjectAccessInfo targetContainerAccessInfo;

            public CommandProcessingContext(ICommand command)
            {
                this.command = command;
            }

            public ICommand Command => this.command;

            public IAdmObject TargetObject
            {
                get { return targetObject; }
                set { targetObject = value; }
            }

            public IAdmObject TargetContainer
            {
                get { return targetContainer; }
                set { targetContainer = value; }
            }

            public DN TargetObjectDN
            {
                get { return targetObjectDN; }
                set { targetObjectDN = value; }
            }

            public DN TargetContainerDN
            {
                get { return targetContainerDN; }
                set { targetContainerDN = value; }
            }

            public bool IsNameBeingChanged
            {
                get { return isNameBeingChanged; }
                set { isNameBeingChanged = value; }
            }

            public ObjectAccessInfo TargetObjectAccessInfo
            {
                get { return targetObjectAccessInfo; }
                set { targetObjectAccessInfo = value; }
            }

            public ObjectAccessInfo TargetContainerAccessInfo
            {
                get { return targetContainerAccessInfo; }
                set { targetContainerAccessInfo = value; }
            }
        }
    }
}
