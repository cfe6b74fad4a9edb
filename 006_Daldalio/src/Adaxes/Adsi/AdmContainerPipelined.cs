#nullable enable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    /// <summary>
    /// An instance of this class represents a non-leaf node in the ADs namespace.
    /// </summary>
    [ComVisible(true)]
    public class AdmContainerPipelined : AdmObjectPipelined, IAdmContainer, IADsContainer,
        IEnumerable, IEnumerable<IAdmTop>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the AdmContainerPipelined class.
        /// </summary>
        /// <param name="nonPipelinedObject">Non-pipelined object corresponding to the current
        /// pipelined object.</param>
        public AdmContainerPipelined(AdmContainer nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        #endregion Constructors


        #region IADsContainer Members

        #region IADsContainer Properties

        /// <summary>
        /// Count property (read-only).
        /// See IADsContainer interface documentation for details.
        /// </summary>
        public int Count => ((IADsContainer)NonPipelinedObject).Count;


        /// <summary>
        /// Filter property.
        /// See IADsContainer interface documentation for details.
        /// </summary>
        public object? Filter
        {
            get => ((IADsContainer)NonPipelinedObject).Filter;
            set => ((IADsContainer)NonPipelinedObject).Filter = value;
        }

        /// <summary>
        /// Hints property.
        /// See IADsContainer interface documentation for details.
        /// </summary>
        public object? Hints
        {
            get => ((IADsContainer)NonPipelinedObject).Hints;
            set => ((IADsContainer)NonPipelinedObject).Hints = value;
        }

        #endregion IADsContainer Properties


        #region IADsContainer Methods

        /// <summary>
        /// GetObject method.
        /// See IADsContainer interface documentation for details.
        /// </summary>
        public object GetObject(string className, string relativeName)
        {
            // Enumeration and lookup of children need a fully bound object, so a fast-bound one is
            // rejected before the helper runs.
            NonPipelinedObject.EnsureObjectIsNotFastBound();
            return AdmContainerHelper.GetObject(this, className, relativeName);
        }

        /// <summary>
        /// Create method.
        /// See IADsContainer interface documentation for details.
        /// </summary>
        public object Create(string className, string relativeName)
        {
            // The new object is created by the non-pipelined container and only then wrapped, so
            // creation itself does not pass through the command pipeline.
            var adObj = (IAdmObject)((IADsContainer)NonPipelinedObject).Create(className, relativeName);
            var pObj = adObj.AsPipelined();
            // The property cache of the freshly created object is copied onto its pipelined
            // wrapper; without this, values already held by the created object would not appear on
            // the returned object.
            AdmPropertyList.CopyPropertyList((IADsPropertyList)adObj, (IADsPropertyList)pObj);
            return pObj;
        }

        /// <summary>
        /// Delete method.
        /// See IADsContainer interface documentation for details.
        /// </summary>
        public void Delete(string className, string relativeName)
        {
            AdmContainerHelper.DeleteObject(this, className, relativeName);
        }

        /// <summary>
        /// CopyHere method.
        /// See IADsContainer interface documentation for details.
        /// </summary>
        public object CopyHere(string sourcePath, string? newName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sourcePath, nameof(sourcePath));
            return AdmContainerHelper.CopyHere(this, sourcePath, newName);
        }

        /// <summary>
        /// MoveHere method.
        /// See IADsContainer interface documentation for details.
        /// </summary>
        public object MoveHere(string sourceName, string? newName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sourceName, nameof(sourceName));

            // The move runs as a pipelined operation so that it goes through the command pipeline;
            // the result is read from the operation after it finishes.
            var operation = new MoveObjectOperation(this, sourceName, newName);
            ExecuteOperation(operation, false);

            return operation.ResultObject;
        }

        /// <summary>
        /// RestoreHere method.
        /// See IADsContainer interface documentation for details.
        /// </summary>
        public IAdmTop RestoreHere(string? adsPathArg, string? newRdnArg,
            bool restoreChildObjectsArg)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(adsPathArg, nameof(adsPathArg));

            // When providing the GUID as string, it looks as "<GUID=hex_string>".
            var adsObjPath = new AdsPath(adsPathArg);

            // A GUID path cannot be used by the checks below, so it is swapped for the ADsPath of
            // the matching deleted object when a search finds one.
            if (adsObjPath.PathType == AdsPathType.Guid)
            {
                // The same search will occur in the RestoreDeletedObjectAction,
                // but it seems reasonable to bind the object here.
                AdmSearchResult? result =
                    DeletedObjectsHelper.FindDeletedObjectByGuid(adsObjPath.Guid);

                if (result != null)
                {
                    adsObjPath = new AdsPath(result.AdsPath.ToString());
                }
            }

            // A GUID path that matched no deleted object keeps its GUID type and is rejected here,
            // as is any other non-ADSI path.
            if (adsObjPath.PathType != AdsPathType.DN)
            {
                throw new DirectoryComException(AdsiStrings.NotSupportedAdsPathType,
                    ComHresult.FromWin32(8245));
            }

            // Bind the deleted object to make sure it is within the Deleted Objects container
            IAdmObject deletedObject = AdmObjectBinder.BindToObject(adsObjPath,
                ObjectInfo.ClientContext, false,
                new string[] { "lastKnownParent", "msDS-LastKnownRDN" });

            // A null or empty new RDN is passed on unchanged to the restore action.
            string? newRdn = newRdnArg;

            // Do not set value for the new RDN if it is the same as last known name
            if (!string.IsNullOrEmpty(newRdn))
            {
                string lastKnownName =
                    DeletedObjectsHelper.GetLastKnownNameOfDeletedObject(deletedObject);

                // The comparison is ordinal, so a name differing from the last known name only in
                // case is still passed on as a rename.
                if (string.Equals(lastKnownName, newRdn, StringComparison.Ordinal))
                {
                    newRdn = null;
                }
            }

            IAdmContainer? specifiedContainer = this;

            string lastKnownParent = AdsiHelper.GetAttributeValue<string>(deletedObject,
                "lastKnownParent", string.Empty, false);

            // The DN comparison ignores case; an empty lastKnownParent always keeps this container
            // as the target.
            if (!string.IsNullOrEmpty(lastKnownParent)
                && string.Equals(lastKnownParent, ObjectInfo.DN.ToString(),
                    StringComparison.OrdinalIgnoreCase))
            {
                // Do not use specified container if last known container of the deleted
                // object is the same as it. This is performed to prevent moving the
                // object before restoring, if context control indicates "Move always"
                specifiedContainer = null;
            }

            // specifiedContainer is null here only when the object's last known parent is this
            // container.
            var operation = new RestoreDeletedObjectOperation(this, deletedObject,
                specifiedContainer, newRdn, restoreChildObjectsArg);

            ExecuteOperation(operation, false);

            return operation.ResultObject;
        }

        #endregion IADsContainer Methods

        #endregion IADsContainer Members


        #region IAdmContainer Members

        /// <summary>
        /// PingIAdmContainer method.
        /// See IAdmContainer interface documentation for details.
        /// </summary>
        public void PingIAdmContainer()
        {
        }

        #endregion IAdmContainer Members


        //--------------------------------------------------------------------------------

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The non-generic enumerator delegates to the generic one so both go through the same
            // fast-bound check.
            return ((IEnumerable<IAdmTop>)this).GetEnumerator();
        }

        #endregion IEnumerable Members


        //--------------------------------------------------------------------------------

        #region IEnumerable<IAdmTop> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        IEnumerator<IAdmTop> IEnumerable<IAdmTop>.GetEnumerator()
        {
            NonPipelinedObject.EnsureObjectIsNotFastBound();
            return AdmContainerHelper.GetEnumeratorForChildren(this);
        }

        #endregion IEnumerable<IAdmTop> Members


        //--------------------------------------------------------------------------------

        private sealed class MoveObjectOperation(AdmObjectPipelined parentObject,
            string sourceName, string? newName) : PipelinedObjectOperation(parentObject)
        {
            private readonly string sourceName = sourceName;
            private readonly string? newName = newName;
            private IAdmObject? resultObject;

            public IAdmObject? ResultObject => resultObject;

            /// <summary>
            /// Without a new name the text names only the moved object; otherwise it also shows the
            /// new name.
            /// </summary>
            protected override string BuildOperationNameWithoutCommand()
            {
                string enclosedName = FormattedMessageUtils.EncloseObjectName(sourceName, false);

                if (string.IsNullOrEmpty(newName))
                {
                    return string.Format(CultureInfo.CurrentCulture,
                        ActionNameTemplates.MovePresentGeneralCapitalized, enclosedName);
                }
                return string.Format(CultureInfo.CurrentCulture,
                    ActionNameTemplates.MoveWithNewNamePresentGeneralCapitalized,
                    enclosedName, newName);
            }

            protected override Daldalio.Adaxes.CommandPipeline.ICommand CreateCommand(bool resolveValueRefs)
            {
                // Binding the source and its parent requires that this container is not
                // fast-bound.
                ParentObject.NonPipelinedObject.EnsureObjectIsNotFastBound();

                IAdmObject obj = AdmObjectBinder.BindToObject(new AdsPath(sourceName),
                    ParentObject.ObjectInfo.ClientContext, false, null);

                IAdmObject? objParent = AdmObjectBinder.BindToParent(obj.ObjectInfo.Path,
                    ParentObject.ObjectInfo.ClientContext, false, null);

                // An object without a parent is a naming root and cannot be moved.
                if (objParent == null)
                {
                    throw new DirectoryComException(
                        ExceptionHelper.FormatMessage(AdsiStrings.ErrorObjectCanNotMovedRootTemplate,
                            obj.ObjectInfo.Path.ToString()),
                        ComHresult.FromWin32(8245));
                }

                var action = new CommandPipeline.Actions.CopyMoveAction(
                    ParentObject.ObjectInfo.ClientContext, false)
                {
                    Move = true,
                    NewName = newName
                };

                // TargetContainer is set only when the object's current parent differs from this
                // container; same-parent moves with a new name leave it null, which makes the
                // action a rename in place.
                if (!AdsiHelper.IsEqualObject(objParent, ParentObject.NonPipelinedObject))
                {
                    action.TargetContainer = (IADsContainer)ParentObject.NonPipelinedObject;
                }
                else
                {
                    // Same container and no new name: the source object is returned as the result
                    // and no command is built, so ProcessResult receives no command from this
                    // path.
                    if (string.IsNullOrEmpty(newName))
                    {
                        resultObject = obj.AsPipelined();
                        return null!;
                        // Container is the same and new name is not specified.
                        // Nothing is performed, the same object is used.
                    }

                    action.TargetContainer = null;
                }

                return action.ToCommand(obj, CommandPipeline.CommandSender.Client,
                    ParentObject.ObjectInfo.ClientContext);
            }

            protected override void ProcessResult(Daldalio.Adaxes.CommandPipeline.ICommand? command)
            {
                // The command result is expected to be the moved object; a null command is
                // rejected.
                ExceptionHelper.ThrowIfNull(command, nameof(command));
                resultObject = ((IAdmObject)command!.Result!).AsPipelined();
            }
        }

        //--------------------------------------------------------------------------------

        private sealed class RestoreDeletedObjectOperation(AdmObjectPipelined parentObject,
            IAdmObject deletedObject, IAdmContainer? targetContainer, string? newRdn,
                bool restoreChildObjects) : PipelinedObjectOperation(parentObject)
        {
            private readonly IAdmObject deletedObject = deletedObject;
            private readonly IAdmContainer? targetContainer = targetContainer;
            private readonly string? newRdn = newRdn;
            private readonly bool restoreChildObjects = restoreChildObjects;
            private IAdmObject? resultObject;

            public IAdmObject? ResultObject => resultObject;

            protected override string BuildOperationNameWithoutCommand()
            {
                // The operation name uses the object's last known name and class, since a deleted
                // object's current name is not used here.
                string name = DeletedObjectsHelper.GetLastKnownNameOfDeletedObject(
                    deletedObject);
                string objectName = FormattedMessageUtils.EncloseObjectName(name, false);

                string enclosedDeletedName = string.Format(CultureInfo.CurrentCulture,
                    ActionNameTemplates.DeletedObjectNameTemplate,
                    ((IADs)deletedObject).Class, objectName);

                return string.Format(CultureInfo.CurrentCulture,
                    ActionNameTemplates.RestoreDeletedObjectPresentCapitalized,
                    enclosedDeletedName);
            }

            protected override Daldalio.Adaxes.CommandPipeline.ICommand CreateCommand(bool resolveValueRefs)
            {
                var action = new CommandPipeline.Actions.RestoreDeletedObjectAction(
                    ParentObject.ObjectInfo.ClientContext, false)
                {
                    NewName = newRdn,
                    TargetContainer = targetContainer,
                    RestoreChildObjects = restoreChildObjects
                };

                return action.ToCommand(deletedObject, CommandPipeline.CommandSender.Client,
                    ParentObject.ObjectInfo.ClientContext);
            }

            protected override void ProcessResult(Daldalio.Adaxes.CommandPipeline.ICommand? command)
            {
                ExceptionHelper.ThrowIfNull(command, nameof(command));
                // The command result is the restored object, wrapped as pipelined for the caller.
                resultObject = ((IAdmObject)command!.Result!).AsPipelined();
            }
        }
    }
}
