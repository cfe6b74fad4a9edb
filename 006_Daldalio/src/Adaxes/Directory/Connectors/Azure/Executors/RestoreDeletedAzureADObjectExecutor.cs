/*
 * Restores a deleted Azure AD object and moves its cached copy out of the deleted-objects area of
 * the local backend store. Execute binds the operation data into the data field, which every other
 * method reads, so Execute must run before them. Organizational units are only moved within the
 * backend store. Objects synced from an on-premises source and still present in Azure deleted
 * items are handled through that source: the source is restored or renamed first, then the Azure
 * item is restored if sync is enabled, or a target location is stored otherwise. All other objects
 * are restored through Graph, optionally renamed, and have their properties reloaded into the
 * store.
 */
using System;
using System.Threading;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Transform = Daldalio.Adaxes.Utils.Transform;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    /// <summary>
    /// Executor for RestoreDeletedAzureADObject operation
    /// </summary>
    internal class RestoreDeletedAzureADObjectExecutor
    {
        /// <summary>
        /// Not readonly because Execute binds it again for each operation.
        /// </summary>
        private AzureADOperationData data;
        private readonly AzureADDirectoryConnector connector;
        private readonly DirectoryConnectorOperationContext context;

        /// <summary>
        /// Creates a new instance of the RestoreDeletedAzureADObjectExecutor class
        /// </summary>
        public RestoreDeletedAzureADObjectExecutor(AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
        {
            ExceptionHelper.ThrowIfNull(connector, "connector");
            ExceptionHelper.ThrowIfNull(context, "context");

            this.connector = connector;
            this.context = context;
        }

        /// <summary>
        /// Returns the path of the restored object. For a synced object whose sync is disabled,
        /// this is the path of the on-premises source instead.
        /// </summary>
        public Adsi.AdsPath Execute(Adsi.AdsPath objectPath, Adsi.AdsPath restoreToPath, string newRdn)
        {
            data = new AzureADOperationData(objectPath, connector, context);
            if (data.Object.Class.Equals("organizationalUnit", StringComparison.OrdinalIgnoreCase))
            {
                return RestoreOU(restoreToPath, newRdn);
            }

            // The synced path needs both a non-null sync state and the object still present in
            // Azure deleted items; otherwise the plain restore runs. The state's value is passed
            // on as isSyncEnabled.
            var isLinked = AzureADUtils.IsSyncedWithOnPrem(data.Object);
            if (isLinked.HasValue && IsAzureObjectInDeletedObjects(data.ObjectId))
            {
                return RestoreSynced(restoreToPath, newRdn, isLinked.Value);
            }

            return Restore(restoreToPath, newRdn);
        }

        private AdsPath Restore(AdsPath restoreToPath, string newRdn)
        {
            try
            {
                // Restores the item in the cloud first. A 404 is translated according to group
                // type; any other error becomes a COM exception, and the store is left untouched.
                data.Client.Directory.DeletedItems[data.ObjectId].Restore.PostAsync().ExecuteSync();
            }
            catch (ODataError e) when (e.ResponseStatusCode == 404)
            {
                HandleResourceNotFoundException(e);
            }
            catch (Exception e)
            {
                throw AzureADExceptionHelper.ToComException(e);
            }

            // Example: with the deleted leaf CN=John and newRdn CN=Jack, this yields CN=Jack, so
            // the object is moved under its own name and renamed afterwards. With newRdn CN=John
            // it yields null, and newRdn goes straight to the move.
            var rdnForRename = GetRdnForRename(newRdn);
            bool renameAfterRestore = !string.IsNullOrEmpty(rdnForRename);
            var resultRdn = renameAfterRestore ? null : newRdn;

            var store = new AzureADObjectBackendStore(data.Domain);
            AdsPath objPath = store.MoveFromDeletedObjects(data.ObjectPath, resultRdn, restoreToPath);

            // A failed rename is only logged as a warning. The path from the move is still
            // returned.
            if (renameAfterRestore)
            {
                try
                {
                    objPath = connector.MoveObject(objPath, null, rdnForRename, data.Context);
                }
                catch (Exception e)
                {
                    HandleRenameException(e);
                }
            }

            // Only groups and users have their properties reloaded from Graph; objects of other
            // classes keep the cached values.
            var objClass = data.Object.Class;
            var synchronizer = new RestoredObjectPropertiesSynchronizer(data.Client, store);
            if (StringComparer.OrdinalIgnoreCase.Equals(objClass, "group"))
            {
                synchronizer.SyncGroup(data.ObjectId, CancellationToken.None).ExecuteSync();
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(objClass, "user"))
            {
                synchronizer.SyncUser(data.ObjectId, CancellationToken.None).ExecuteSync();
            }

            // Sync failures do not fail the restore; each one is logged as a warning.
            if (synchronizer.Failures.Count != 0)
            {
                foreach (SaveDirectoryObjectFailure failure in synchronizer.Failures)
                {
                    string msg = DirectoryStrings.ErrorSynchronizeCache + ' ' + failure.Exception.Message;
                    data.Context.LogWarning(msg);
                }
            }

            return objPath;
        }

        /// <summary>
        /// Always throws. Distribution, mail-enabled security and security groups get a message
        /// saying restoring them is not supported. For any other value, including 0 when the
        /// attribute is missing, the original error is converted instead.
        /// </summary>
        private void HandleResourceNotFoundException(Exception e)
        {
            var groupType = data.Object.GetAttributeValue("adm-AzureGroupType", (AzureADGroupType)0, false);

            string message = null;
            switch (groupType)
            {
                case AzureADGroupType.Distribution:
                    message = DirectoryStrings.ErrorRestoreAzureGroupDistribution + ' ' + DirectoryStrings.ErrorFeatureNotSupportedByAzureAD;
                    break;
                case AzureADGroupType.MailEnabledSecurity:
                    message = DirectoryStrings.ErrorRestoreAzureGroupMailEnabledSecurity + ' ' + DirectoryStrings.ErrorFeatureNotSupportedByAzureAD;
                    break;
                case AzureADGroupType.Security:
                    message = DirectoryStrings.ErrorRestoreAzureGroupSecurity + ' ' + DirectoryStrings.ErrorFeatureNotSupportedByAzureAD;
                    break;
            }

            if (!string.IsNullOrEmpty(message))
            {
                throw new Adsi.Exceptions.DirectoryComException(message, Interop.ComHresult.FromWin32(Interop.COMConstants.ERROR_DS_UNWILLING_TO_PERFORM));
            }

            throw AzureADExceptionHelper.ToComException(e);
        }

        /// <summary>
        /// Restores a synced object by acting on its on-premises source. A deleted source is
        /// restored under the requested name. A live source is renamed, and the name it ends up
        /// with replaces newRdn for the Azure copy.
        /// </summary>
        private AdsPath RestoreSynced(AdsPath restoreToPath, string newRdn, bool isSyncEnabled)
        {
            IAdmObject syncSource = GetSyncSource(data.Object);

            GetSyncSourceRenameParams(syncSource, newRdn, out var newSyncSourceRdn, out var newDisplayName);

            if (syncSource.ObjectInfo.IsDeleted)
            {
                RestoreSyncSource(syncSource, newSyncSourceRdn, newDisplayName);
            }
            else
            {
                newRdn = RenameSyncSource(syncSource, newSyncSourceRdn, newDisplayName);
            }

            AzureADObjectBackendStore store = new AzureADObjectBackendStore(data.Domain);

            // With sync disabled, the Azure item is not restored here. Instead, the target
            // container is saved as adm-AzureRestoreTo (or cleared when none is given), and the
            // source's path is returned.
            if (!isSyncEnabled)
            {
                Adsi.PropertyModification propertyModification;
                if (restoreToPath != null)
                {
                    string dn = restoreToPath.PathType == AdsPathType.DN ? restoreToPath.DN : restoreToPath.Path;
                    propertyModification = new Adsi.PropertyModification("adm-AzureRestoreTo",
                        Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_DN_STRING, Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, dn);
                }
                else
                {
                    propertyModification = new Adsi.PropertyModification("adm-AzureRestoreTo",
                        Interop.Adsi.Cache.ADSTYPEENUM.ADSTYPE_DN_STRING, Interop.Adsi.Cache.ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR);
                }

                store.SaveProperties(data.ObjectPath, new[] { propertyModification });
                data.Context.LogMessage(DirectoryStrings.ObjectWillBeRestoredAfterSync);
                // Refreshes the source's path, which the restore or rename above may have changed.
                syncSource.UpdateAdsPath();
                return syncSource.ObjectInfo.Path;
            }

            // A failed cloud restore is only logged, so the cached copy is still moved out of
            // deleted objects.
            try
            {
                data.Client.Directory.DeletedItems[data.ObjectId].Restore.PostAsync().ToComException().ExecuteSync();
            }
            catch (Exception e)
            {
                data.Context.LogWarning(e.Message);
            }

            return store.MoveFromDeletedObjects(data.ObjectPath, newRdn, restoreToPath);
        }

        /// <summary>
        /// Decides how a requested RDN applies to the source. With no RDN, nothing changes. A
        /// source without a display name gets only the RDN. If the display name equals the source's
        /// leaf value without its non-readable suffix, both the RDN and the display name change;
        /// otherwise only the display name changes. Example: source CN=John with display name John
        /// and rdn CN=Jack gives newRdn CN=Jack and display name Jack.
        /// </summary>
        private static void GetSyncSourceRenameParams(IAdmObject syncSource, string rdn, out string newRdn, out string newDisplayName)
        {
            newRdn = null;
            newDisplayName = null;

            if (string.IsNullOrEmpty(rdn))
            {
                return;
            }

            string displayName = syncSource.GetAttributeValue("displayName", (string)null, false);
            if (string.IsNullOrEmpty(displayName))
            {
                newRdn = rdn;
                return;
            }

            if (displayName.Equals(Transform.RemoveNonReadableSuffixFromRdnValue(syncSource.ObjectInfo.DN.Leaf.Value), StringComparison.Ordinal))
            {
                newRdn = rdn;
                newDisplayName = new Rdn(rdn).Value;
                return;
            }

            newDisplayName = new Rdn(rdn).Value;
        }

        /// <summary>
        /// Restores the source through its own directory connector into the parent of its last
        /// known DN, keeping the old leaf when no new RDN is given. It then sets the display name
        /// if one was requested. Any failure is rethrown as an unwilling-to-perform error that
        /// names the source.
        /// </summary>
        private void RestoreSyncSource(IAdmObject syncSource, string newRdn, string displayName)
        {
            try
            {
                string dnBeforeDelete = DeletedObjectsHelper.BuildObjectDnBeforeItWasDeleted(syncSource);
                if (string.IsNullOrEmpty(dnBeforeDelete))
                {
                    throw new Adsi.Exceptions.DirectoryComException(DirectoryStrings.ErrorGetLastKnownPath,
                        Interop.ComHresult.FromWin32(Interop.COMConstants.ERROR_DS_UNWILLING_TO_PERFORM));
                }

                DN dn = new DN(dnBeforeDelete);
                AdsPath restoreTo = new AdsPath("Adaxes",
                    AdsiHelper.GetObjectDomain(dn), dn.Parent.ToString());
                if (string.IsNullOrEmpty(newRdn))
                {
                    newRdn = dn.Leaf.ToString();
                }

                string server = syncSource.ObjectInfo.Path.Server;
                AdsPath path = DirectoryConnectorProvider.Instance.GetConnector(server).RestoreDeletedObject(
                    syncSource.ObjectInfo.Path, restoreTo, newRdn, context);

                if (!string.IsNullOrEmpty(displayName))
                {
                    IADs ads = (IADs)AdmObjectBinder.BindToObject(path, null, false, null);
                    ads.Put("displayName", displayName);
                    ads.SetInfo();
                }
            }
            catch (Exception e)
            {
                string templ;
                if (data.Object.Class.Equals("user", StringComparison.OrdinalIgnoreCase))
                {
                    templ = DirectoryStrings.ErrorRestoreDeletedSyncedUserTemplate;
                }
                else if (data.Object.Class.Equals("group", StringComparison.OrdinalIgnoreCase))
                {
                    templ = DirectoryStrings.ErrorRestoreDeletedSyncedGroupTemplate;
                }
                else
                {
                    templ = DirectoryStrings.ErrorRestoreDeletedSyncedObjectTemplate;
                }

                string objName = ObjectNameHelper.GetObjectNameForErrorMessage(syncSource.ObjectInfo.DN.ToString());
                throw new Adsi.Exceptions.DirectoryComException(ExceptionHelper.FormatMessage(templ, objName, e.Message),
                    Interop.ComHresult.FromWin32(Interop.COMConstants.ERROR_DS_UNWILLING_TO_PERFORM), e);
            }
        }

        /// <summary>
        /// Renames the live source and returns the RDN to use for the Azure copy. A successful
        /// display-name change wins and gives cn=&lt;displayName&gt;; otherwise the RDN from the
        /// move is used. If the requested change failed or nothing was requested, the result falls
        /// back to the current display name (only when a display-name change was requested), then
        /// to the source's leaf without its non-readable suffix. Failures are logged, not thrown.
        /// </summary>
        private string RenameSyncSource(IAdmObject syncSource, string newRdn, string displayName)
        {
            string renamedSource = null;
            if (!string.IsNullOrEmpty(newRdn))
            {
                try
                {
                    string server = syncSource.ObjectInfo.Path.Server;
                    IDirectoryConnector connector = DirectoryConnectorProvider.Instance.GetConnector(server);

                    AdsPath parent = AdsiHelper.GetObjectParent(syncSource.ObjectInfo.Path);
                    connector.MoveObject(syncSource.ObjectInfo.Path, parent, newRdn, context);
                    syncSource.UpdateAdsPath();
                    renamedSource = newRdn;
                }
                catch (Exception e)
                {
                    HandleRenameSyncSourceException(e, syncSource);
                }
            }

            if (!string.IsNullOrEmpty(displayName))
            {
                // Reset so that a failed display-name change does not leave the earlier RDN as the
                // result.
                renamedSource = null;
                try
                {
                    syncSource.Put("displayName", displayName);
                    syncSource.SetInfo();
                    renamedSource = new Rdn("cn", displayName).ToString();
                }
                catch (Exception e)
                {
                    HandleRenameSyncSourceException(e, syncSource);
                }
            }

            if (string.IsNullOrEmpty(renamedSource))
            {
                if (!string.IsNullOrEmpty(displayName))
                {
                    string curDisplayName = syncSource.GetAttributeValue("displayName", (string)null, false);
                    if (!string.IsNullOrEmpty(curDisplayName))
                    {
                        renamedSource = new Rdn("cn", curDisplayName).ToString();
                    }
                }

                if (string.IsNullOrEmpty(renamedSource))
                {
                    renamedSource = syncSource.ObjectInfo.DN.Leaf.ToString();
                    renamedSource = Transform.RemoveNonReadableSuffixFromRdn(renamedSource);
                }
            }

            return renamedSource;
        }

        /// <summary>
        /// Logs a warning built from a class-specific template, the source's name and the error
        /// text. It does not throw, so the restore continues.
        /// </summary>
        private void HandleRenameSyncSourceException(Exception e, IAdmObject syncSource)
        {
            string message;
            if (data.Object.Class.Equals("user", StringComparison.OrdinalIgnoreCase))
            {
                message = DirectoryStrings.ErrorRenameSyncedUserTemplate;
            }
            else if (data.Object.Class.Equals("group", StringComparison.OrdinalIgnoreCase))
            {
                message = DirectoryStrings.ErrorRenameSyncedGroupTemplate;
            }
            else
            {
                message = DirectoryStrings.ErrorRenameSyncedObjectTemplate;
            }

            string objName = ObjectNameHelper.GetObjectNameForErrorMessage(syncSource.ObjectInfo.DN.ToString());
            message = ExceptionHelper.FormatMessage(message, objName, e.Message);
            context.LogWarning(message);
        }

        /// <summary>
        /// Moves only the cached entry; no Graph call is made for organizational units.
        /// </summary>
        private AdsPath RestoreOU(AdsPath restoreToPath, string newRdn)
        {
            AzureADObjectBackendStore store = new AzureADObjectBackendStore(data.Domain);
            return store.MoveFromDeletedObjects(data.ObjectPath, newRdn, restoreToPath);
        }

        /// <summary>
        /// Returns an RDN only when the requested value, without its non-readable suffix, differs
        /// from the deleted object's current leaf value. The attribute type of the requested RDN is
        /// kept.
        /// </summary>
        private string GetRdnForRename(string newRdn)
        {
            if (string.IsNullOrEmpty(newRdn))
            {
                return null;
            }

            Rdn rdn = new Rdn(newRdn);
            string value = rdn.Value;
            value = Transform.RemoveNonReadableSuffixFromRdnValue(value);

            string leaf = new DN(data.ObjectPath.DN).Leaf.Value;
            leaf = Transform.RemoveNonReadableSuffixFromRdnValue(leaf);

            if (!value.Equals(leaf, StringComparison.Ordinal))
            {
                return new Rdn(rdn.Type, value).ToString();
            }

            return null;
        }

        private void HandleRenameException(Exception e)
        {
            string msg = DirectoryStrings.ErrorRenameRestoredObject + ' ' + e.Message;
            context.LogWarning(msg);
        }

        /// <summary>
        /// A null source is turned into a not-found error, so every failure is reported with the
        /// same class-specific unwilling-to-perform message.
        /// </summary>
        private IAdmObject GetSyncSource(IAdmObject azureObj)
        {
            try
            {
                return azureObj.GetOnPremiseSyncSource(true) ?? throw new Adsi.Exceptions.DirectoryObjectNotFoundException();
            }
            catch (Exception e)
            {
                string messageTemplate;
                if (data.Object.Class.Equals("user", StringComparison.OrdinalIgnoreCase))
                {
                    messageTemplate = DirectoryStrings.ErrorRestoreDeletedSyncedUser;
                }
                else if (data.Object.Class.Equals("group", StringComparison.OrdinalIgnoreCase))
                {
                    messageTemplate = DirectoryStrings.ErrorRestoreDeletedSyncedGroup;
                }
                else
                {
                    messageTemplate = DirectoryStrings.ErrorRestoreDeletedSyncedObject;
                }

                throw new Adsi.Exceptions.DirectoryComException(messageTemplate + ' ' + e.Message,
                    Interop.ComHresult.FromWin32(Interop.COMConstants.ERROR_DS_UNWILLING_TO_PERFORM), e);
            }
        }

        /// <summary>
        /// Probes Azure deleted items for the id. A 404 means the object is not there; any other
        /// error is rethrown as a COM exception.
        /// </summary>
        private bool IsAzureObjectInDeletedObjects(string azureId)
        {
            try
            {
                data.Client.Directory.DeletedItems[azureId].GetAsync(null, CancellationToken.None).ExecuteSync();
                return true;
            }
            catch (ODataError e) when (e.ResponseStatusCode == 404)
            {
                return false;
            }
            catch (Exception e)
            {
                throw AzureADExceptionHelper.ToComException(e);
            }
        }
    }

}
