/*
 * Authorizes restoring built-in objects into the target container. EnsureCanRestore first requires
 * create-child rights on the container for the child class that this well-known container holds.
 * It then collects the objects to restore, either the one bound from BuiltinObjectPath or every
 * object under the target with adm-BuiltinObjectGuid set. Each object must be deletable and
 * creatable in the container. Every Ensure method fails the command itself and returns false, and
 * the first false stops all further checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.AccessControl;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Checks for <see cref="IAdmRestoreBuiltinObjectAction"/> instances.
    /// </summary>
    public class RestoreBuiltinObjectActionChecker : BaseCommandChecker
    {
        /// <summary>
        /// Win32 code wrapped into an HRESULT when the container is not addressed by DN, so the
        /// caller gets a directory error rather than an access denial.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;

        #region Implementation of BaseCommandChecker

        /// <summary>
        /// Allows the checker to do command checks check.
        /// </summary>
        /// <param name="command">Command</param>
        /// <returns>True if command checks must be performed for the passed command, false otherwise.</returns>
        protected override bool CanCheck(ICommand command)
        {
            ExceptionHelper.ThrowIfNull(command, "command");
            return command.Action is IAdmRestoreBuiltinObjectAction;
        }

        /// <summary>
        /// Does command check check.
        /// </summary>
        /// <param name="command">Command</param>
        protected override void Preprocess(ICommand command)
        {
            ExceptionHelper.ThrowIfNull(command, "command");

            EnsureCanRestore(command);
        }

        /// <summary>
        /// Does additional command checks.
        /// </summary>
        /// <param name="command">Command</param>
        protected override void Postprocess(ICommand command)
        {
        }

        #endregion

        private static void EnsureCanRestore(ICommand command)
        {
            // The container right is checked once, before any object is bound, so a caller without
            // it never triggers the subtree search.
            if (!EnsureCanCreateChild(command))
            {
                return;
            }

            List<IAdmObject> objectsToRestore = GetObjectsToRestore(command);

            // With nothing to restore, the command passes with no further checks.
            if (objectsToRestore.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < objectsToRestore.Count; ++i)
            {
                IAdmObject obj = objectsToRestore[i];

                // For each object, delete rights are checked before create rights, and the first
                // object that fails ends the loop.
                if (!EnsureCanBeDeleted(obj, command))
                {
                    return;
                }

                if (!EnsureCanCreateSpecificChild(obj, command))
                {
                    return;
                }
            }
        }

        private static bool EnsureCanCreateChild(ICommand command)
        {
            IAdmObject containerObj = command.TargetObject;

            ObjectAccessInfo containerAccessInfo;

            // Only an ExternalException from the lookup becomes a failed command carrying that
            // error; a null result means no rights entry came back and becomes access denied.
            try
            {
                containerAccessInfo = GetContainerCreateChildAccessInfo(containerObj, command);

                if (containerAccessInfo == null)
                {
                    FailCommandWithAccessDenied(command);
                    return false;
                }
            }
            catch (ExternalException exception)
            {
                FailCommand(command, exception);
                return false;
            }

            // The right is tested for the container's child class GUID; with no explicit entry and
            // no general permission for it, the right counts as not granted.
            Guid childSchemaGuid = AdmBuiltinObjectContainerHelper.GetChildClassSchemaGuidOfWellKnownContainer(containerObj);

            if (!containerAccessInfo.CreateChildrenInfo.IsObjectRightGranted(childSchemaGuid))
            {
                FailCommandWithAccessDenied(command);
                return false;
            }

            return true;
        }

        private static bool EnsureCanCreateSpecificChild(IAdmObject admObject, ICommand command)
        {
            // Passing null as the default means an object without this attribute value arrives
            // here as null and is refused.
            var builtinObjectGuid = AdsiHelper.GetAttributeValue<byte[]>(admObject, "adm-BuiltinObjectGuid", null, false /*hideException*/);

            if (builtinObjectGuid == null)
            {
                FailCommandWithAccessDenied(command);
                return false;
            }

            ObjectAccessInfo accessInfo = null;

            try
            {
                // The container's create-child rights are fetched again for each object so that
                // CanObjectBeCreated can judge this object against them.
                accessInfo = GetContainerCreateChildAccessInfo(command.TargetObject, command);

                if (accessInfo == null)
                {
                    FailCommandWithAccessDenied(command);
                    return false;
                }
            }
            catch (ExternalException exception)
            {
                FailCommand(command, exception);
                return false;
            }

            if (!AccessControlHelper.CanObjectBeCreated(accessInfo, admObject))
            {
                FailCommandWithAccessDenied(command);
                return false;
            }

            return true;
        }

        private static ObjectAccessInfo GetContainerCreateChildAccessInfo(IAdmObject container, ICommand command)
        {
            // Works on the non-pipelined view of the container. A non-DN path cannot be looked up
            // by DN, so it raises a COM exception built from ErrorDsUnwillingToPerform.
            IAdmObject op = container.AsNonPipelined();

            if (op.ObjectInfo.Path.PathType != AdsPathType.DN)
            {
                throw new ComExceptionBuilder(ComHresult.FromWin32(ErrorDsUnwillingToPerform), null).CreateException();
            }

            AdsPath containerObjectPath = op.ObjectInfo.Path;
            DN containerObjectDN = op.ObjectInfo.DN;

            var dns = new[] { containerObjectDN };
            var directoryServerInfo = ServerInfoFactory.GetServerInfo(containerObjectPath.Server);
            var accessToken = command.ClientContext.AccessToken;
            const ADS_RIGHTS_ENUM adsRights = ADS_RIGHTS_ENUM.ADS_RIGHT_DS_CREATE_CHILD;

            var infos = ObjectAccessInfoFetcher.GetAccessInfo(directoryServerInfo, dns, accessToken, adsRights);

            ObjectAccessInfo accessInfo;
            // A missing entry throws no-such-object when the container is gone; otherwise null is
            // returned, and callers report access denied.
            if (!infos.TryGetValue(containerObjectDN, out accessInfo))
            {
                if (!AdsiHelper.DoesObjectExist(containerObjectPath))
                {
                    throw new NoSuchObjectExceptionBuilder(containerObjectPath).CreateException();
                }

                return null;
            }

            return accessInfo;
        }

        private static bool EnsureCanBeDeleted(IAdmObject admObject, ICommand command)
        {
            AdsPath objectPath = admObject.ObjectInfo.Path;
            AdsPath parentPath = AdsiHelper.GetObjectParent(objectPath);
            DN objectDn = admObject.ObjectInfo.DN;
            var parentDn = new DN(parentPath.DN);

            // Delete on the object and delete-child on its parent are fetched for both DNs in one
            // call, so CanObjectBeDeletedAsLeaf can weigh the object's rights together with its
            // parent's.
            const ADS_RIGHTS_ENUM accessFlags = ADS_RIGHTS_ENUM.ADS_RIGHT_DELETE | ADS_RIGHTS_ENUM.ADS_RIGHT_DS_DELETE_CHILD;

            var dns = new[] { objectDn, parentDn };
            var directoryServerInfo = ServerInfoFactory.GetServerInfo(objectPath.Server);
            var accessToken = command.ClientContext.AccessToken;

            var accessInfo = ObjectAccessInfoFetcher.GetAccessInfo(directoryServerInfo, dns, accessToken, accessFlags);

            ObjectAccessInfo objectAccessInfo;
            // Without an entry for the object, the command fails with no-such-object if the object
            // is gone, and with access denied if it exists.
            if (!accessInfo.TryGetValue(objectDn, out objectAccessInfo))
            {
                if (!AdsiHelper.DoesObjectExist(objectPath))
                {
                    DirectoryComException exception = new NoSuchObjectExceptionBuilder(objectPath).CreateException();
                    FailCommand(command, exception);
                    return false;
                }

                FailCommandWithAccessDenied(command);
                return false;
            }

            ObjectAccessInfo parentAccessInfo;
            // A missing parent entry is passed on as null rather than failing, leaving the
            // decision to CanObjectBeDeletedAsLeaf.
            if (!accessInfo.TryGetValue(parentDn, out parentAccessInfo))
            {
                parentAccessInfo = null;
            }

            if (!AccessControlHelper.CanObjectBeDeletedAsLeaf(parentAccessInfo, objectAccessInfo, admObject))
            {
                FailCommandWithAccessDenied(command);
                return false;
            }

            return true;
        }

        private static List<IAdmObject> GetObjectsToRestore(ICommand command)
        {
            var action = command.Action as IAdmRestoreBuiltinObjectAction;

            // A non-empty BuiltinObjectPath restores just that object, bound with
            // adm-BuiltinObjectGuid loaded. Otherwise every object in the target's subtree with a
            // non-empty adm-BuiltinObjectGuid is bound and returned.
            if (!string.IsNullOrEmpty(action.BuiltinObjectPath))
            {
                var builtinObject = AdmObjectBinder.BindToObject(
                    action.BuiltinObjectPath, null, false, "adm-BuiltinObjectGuid");

                return new List<IAdmObject> { builtinObject };
            }

            var finder = DirectorySearcherBuilder
                .Default(command.TargetObject.ObjectInfo.Path)
                .Criteria(Daldalio.Adaxes.Directory.Criteria.Criteria.CreateNotEmptyValue("adm-BuiltinObjectGuid", "*"))
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                .Build();

            var objects = new List<IAdmObject>();

            foreach (AdmSearchResult entry in finder)
            {
                objects.Add(AdmObjectBinder.BindToObject(entry, null, false /*forceBinding*/));
            }

            return objects;
        }
    }
}
