/*
 * Defines the operations the generic executor calls for one kind of Graph object, with abstract
 * user and group bases. Both bases handle the "special" properties that a plain Graph patch cannot
 * carry. For users these are the photo, the manager and the resource capacity; for groups they are
 * member and adm-ManagedByList (owners). Each special change is sent first to Microsoft Graph, or
 * to an Exchange Online PowerShell command for Exchange-backed groups and for resource capacity.
 * It is then mirrored into the local backend store together with a fresh whenChanged. Group
 * membership and ownership changes are turned into add and remove DN lists by BuildDNMods and
 * applied one DN at a time. Retry options and recent-creation checks absorb the delay before a
 * newly created object becomes visible.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Threading;
using Azure.Core;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Groups.Item;
using Microsoft.Graph.Beta.Groups.Item.Members;
using Microsoft.Graph.Beta.Groups.Item.Owners;
using Microsoft.Graph.Beta.Models;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Http.HttpClientLibrary.Middleware.Options;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using AttributeType = Daldalio.Adaxes.Directory.Schema.AttributeType;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    partial class PropertyModificationExecutorBase
    {
        /// <summary>
        /// Contract the executor drives for one Graph object type. Split reads ExchangeOnline, and
        /// Validate calls IsPropertyReadOnly. The binder maps each ADSI modification onto the
        /// object returned by CreateGraphObject. Update and UpdateExternalSources send that object,
        /// and UpdateSpecialProperties handles the modifications that Split set aside.
        /// OnAfterUpdate is called last, from a finally block, with the Azure property names that
        /// were sent.
        /// </summary>
        protected interface IExecutorOps<T>
            where T : DirectoryObject
        {
            /// <summary>
            /// When true, group changes are sent as Exchange Online commands, and
            /// GroupPropertyModifications.Split keeps its separate-request properties in the main
            /// list.
            /// </summary>
            bool ExchangeOnline { get; }

            AzureADPropertyBinder<T> PropertyBinder { get; }

            T CreateGraphObject(IReadOnlyList<PropertyModification> mods);

            /// <summary>
            /// azureProperties holds the Graph property names the binder set on obj. An
            /// implementation may add names to this same list, and the executor reports whatever
            /// the list holds after the call.
            /// </summary>
            void Update(T obj, IList<string> azureProperties);

            void UpdateExternalSources(T obj, IList<string> azureProperties);

            void UpdateSpecialProperties(IReadOnlyList<PropertyModification> mods);

            void OnAfterUpdate(IReadOnlyList<string> properties);

            bool IsPropertyReadOnly(AttributeType property);
        }

        /// <summary>
        /// User operations shared by concrete user executors. ExchangeOnline is always false here,
        /// and the binder is the single UserPropertyBinder instance.
        /// </summary>
        protected abstract class UserExecutorOps : IExecutorOps<User>
        {
            protected UserExecutorOps(AzureADOperationData data)
            {
                Data = data ?? throw new ArgumentNullException("data");
            }

            public bool ExchangeOnline
            {
                get { return false; }
            }

            public AzureADPropertyBinder<User> PropertyBinder
            {
                get { return UserPropertyBinder.Instance; }
            }

            protected AzureADOperationData Data { get; }

            public abstract User CreateGraphObject(IReadOnlyList<PropertyModification> mods);

            public abstract void Update(User obj, IList<string> azureProperties);

            public abstract void UpdateExternalSources(User obj, IList<string> azureProperties);

            public abstract bool IsPropertyReadOnly(AttributeType property);

            /// <summary>
            /// Dispatches each special modification by its property name, ignoring case. A name
            /// without a handler raises a COM error inside the try. Every failure, that one
            /// included, is passed to ThrowUnableToUpdateProperty together with the property name
            /// and the object kind "user".
            /// </summary>
            public virtual void UpdateSpecialProperties(IReadOnlyList<PropertyModification> mods)
            {
                foreach (PropertyModification mod in mods)
                {
                    try
                    {
                        if (mod.PropertyName.Equals("thumbnailPhoto", StringComparison.OrdinalIgnoreCase))
                        {
                            UpdatePhoto(mod);
                        }
                        else if (mod.PropertyName.Equals("manager", StringComparison.OrdinalIgnoreCase))
                        {
                            UpdateManager(mod);
                        }
                        else if (mod.PropertyName.Equals("msExchResourceCapacity", StringComparison.OrdinalIgnoreCase))
                        {
                            UpdateResourceCapacity(mod);
                        }
                        else
                        {
                            throw new ComExceptionBuilder(ComHresult.FromWin32(8256)).CreateException();
                        }

                    }
                    catch (Exception exc)
                    {
                        AzureADExceptionHelper.ThrowUnableToUpdateProperty(mod.PropertyName, "user", exc);
                    }
                }
            }

            public virtual void OnAfterUpdate(IReadOnlyList<string> properties)
            {
                // do nothing
            }

            /// <summary>
            /// Saves the user to the local store with the given properties and whenChanged set to
            /// UTC time. When updatePath is set, the operation path is moved to the stored
            /// location. Save failures become warnings, not errors.
            /// </summary>
            protected void SaveUserToBackend(User user, IList<string> props, bool updatePath, AdsPath parentPath = null)
            {
                // The context carries the property names to save and stamps whenChanged with the
                // current UTC time, so the stored object shows the change time of this operation.
                var ctx = new SaveAzureADUserContext(Data.Domain, props, false, false, CancellationToken.None)
                {
                    WhenChangedToSet = DateTime.UtcNow,
                    ParentPath = parentPath
                };

                var backendStore = new AzureADObjectBackendStore(Data.Domain);
                backendStore.SaveUsers(new[] { user }, ctx);
                if (updatePath)
                {
                    // The path is read back from the store by Azure id after the save, so later
                    // steps that use Data's path address the object as it is now stored.
                    AdsPath newPath = backendStore.GetObjectPathByAzureId(user.Id);
                    Data.SetPath(newPath);
                }

                AzureADExceptionHelper.AddFailuresAsWarnings(ctx.GetFailures(), Data.Context);
            }

            /// <summary>
            /// Clear and Delete both remove the photo, and Update and Append both replace it with
            /// the modification's single byte-array value. The Graph call runs before the store is
            /// touched, so the store changes only after the service accepted the photo. Any other
            /// control code raises a COM error.
            /// </summary>
            private void UpdatePhoto(PropertyModification mod)
            {
                switch (mod.ControlCode)
                {
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
                        // ToComException followed by ExecuteSync blocks until the call finishes
                        // and surfaces a failure as a COM exception before the store is written.
                        Data.Client.Users[Data.ObjectId].Photo.Content.DeleteAsync().ToComException().ExecuteSync();
                        // A null byte array records in the store that the user has no photo.
                        SavePhotoToBackend(null);
                        break;

                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                        // The stream only wraps the byte array for the upload and is disposed
                        // afterwards; the store save reads the value again.
                        using (var demochReam = new MemoryStream(mod.GetValue<byte[]>()))
                        {
                            Data.Client.Users[Data.ObjectId].Photo.Content.PutAsync(demochReam).ToComException().ExecuteSync();
                        }

                        SavePhotoToBackend(mod.GetValue<byte[]>());
                        break;

                    default:
                        throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
            }

            private void SavePhotoToBackend(byte[] photoBytes)
            {
                var store = new AzureADObjectBackendStore(Data.Domain);
                store.SaveUserPhoto(Data.ObjectId, new AzureADPhoto { PhotoBytes = photoBytes }, updateWhenChanged: true);
            }

            /// <summary>
            /// Resolves the manager's DN to an Azure id through the store, which throws for an
            /// unknown DN. It then sets the manager reference by its OData id, or deletes the
            /// reference for Clear and Delete. Finally it records the original modification in the
            /// store, with the DN and not the Azure id.
            /// </summary>
            private void UpdateManager(PropertyModification mod)
            {
                AzureADObjectBackendStore store = null;
                switch (mod.ControlCode)
                {
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
                        Data.Client.Users[Data.ObjectId].Manager.Ref.DeleteAsync().ToComException().ExecuteSync();
                        break;
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                        string dn = mod.GetValue<string>();
                        store = new AzureADObjectBackendStore(Data.Domain);
                        string id = store.GetAzureId(dn, throwOnError: true);
                        // Graph reference bodies need the full directoryObjects URL of the target,
                        // which ToOdataId builds from the id.
                        var body = new ReferenceUpdate { OdataId = ToOdataId(Data, id) };
                        Data.Client.Users[Data.ObjectId].Manager.Ref.PutAsync(body).ToComException().ExecuteSync();
                        break;
                    default:
                        throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }

                // Only the Update and Append branch creates a store, so the Clear and Delete
                // branch gets one here before the save.
                if (store == null)
                {
                    store = new AzureADObjectBackendStore(Data.Domain);
                }
                SaveModificationsOnBackend(store, Data.ObjectPath, new[] { mod });
            }

            /// <summary>
            /// Clear sends a null ResourceCapacity through a SetMailboxCommand. Every other control
            /// code, Delete included, sends the modification's int value. The store is updated only
            /// after the command succeeded.
            /// </summary>
            private void UpdateResourceCapacity(PropertyModification mod)
            {
                int? newValue = mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ? (int?)null : mod.GetValue<int>();
                var cmd = new SetMailboxCommand { Identity = Data.ObjectId, PropertySet = { ResourceCapacity = newValue } };
                ExecuteCommand(Data, cmd);

                SaveModificationsOnBackend(new AzureADObjectBackendStore(Data.Domain), Data.ObjectPath, new[] { mod });
            }
        }

        /// <summary>
        /// Group operations shared by concrete group executors. Whether owners and members go
        /// through Exchange Online commands or through Graph references depends on the group's
        /// adm-AzureGroupType, which is read once per instance.
        /// </summary>
        internal abstract class GroupExecutorOps : IExecutorOps<Group>
        {
            /// <summary>
            /// The remove-owner retry option uses these two values: up to 5 retries, with a delay
            /// of 2 seconds between them.
            /// </summary>
            private const int removeOwnerRetryDelaySeconds = 2;
            private const int removeOwnerMaxRetryCount = 5;
            /// <summary>
            /// Objects created within the last 2 minutes count as new. For these, a not-found
            /// response is treated as a propagation delay and retried or waited out, not reported
            /// at once.
            /// </summary>
            private static readonly TimeSpan recentlyCreatedObjectInterval = TimeSpan.FromMinutes(2);
            /// <summary>
            /// Cache behind GroupType; null means the attribute has not been read yet.
            /// </summary>
            private AzureADGroupType? groupType;

            protected GroupExecutorOps(AzureADOperationData data)
            {
                Data = data ?? throw new ArgumentNullException("data");
            }

            public bool ExchangeOnline
            {
                get { return ExchangeGroup; }
            }

            public AzureADPropertyBinder<Group> PropertyBinder
            {
                get { return GroupPropertyBinder.Instance; }
            }

            protected AzureADOperationData Data { get; }

            public abstract Group CreateGraphObject(IReadOnlyList<PropertyModification> mods);

            public abstract void Update(Group obj, IList<string> azureProperties);

            public abstract void UpdateExternalSources(Group obj, IList<string> azureProperties);

            public abstract bool IsPropertyReadOnly(AttributeType property);

            /// <summary>
            /// Works like the user version, except that a failure on "member" is rethrown unchanged
            /// (see NeedToWrapUpdatePropertyException). Owner failures are therefore wrapped with
            /// the property name, while member failures keep their own message.
            /// </summary>
            public virtual void UpdateSpecialProperties(IReadOnlyList<PropertyModification> mods)
            {
                foreach (PropertyModification mod in mods)
                {
                    try
                    {
                        if (mod.PropertyName.Equals("adm-ManagedByList", StringComparison.OrdinalIgnoreCase))
                        {
                            UpdateOwners(mod);
                        }
                        else if (mod.PropertyName.Equals("member", StringComparison.OrdinalIgnoreCase))
                        {
                            UpdateMembers(mod);
                        }
                        else
                        {
                            throw new ComExceptionBuilder(ComHresult.FromWin32(8256)).CreateException();
                        }
                    }
                    catch (Exception exc)
                    {
                        if (NeedToWrapUpdatePropertyException(mod))
                        {
                            AzureADExceptionHelper.ThrowUnableToUpdateProperty(mod.PropertyName, "group", exc);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }

            public virtual void OnAfterUpdate(IReadOnlyList<string> properties)
            {
                // do nothing
            }

            /// <summary>
            /// Reads adm-AzureGroupType from the object on first access and defaults to Unknown
            /// when the attribute is absent. Later reads return the cached value, even if the
            /// attribute changes during this instance's life.
            /// </summary>
            protected virtual AzureADGroupType GroupType
            {
                get
                {
                    if (groupType == null)
                    {
                        groupType = AdsiHelper.GetAttributeValue<AzureADGroupType>(Data.Object, "adm-AzureGroupType", AzureADGroupType.Unknown);
                    }
                    return groupType.Value;
                }
            }

            /// <summary>
            /// Only the Distribution and Security types count as Exchange groups. For every other
            /// type, including MailEnabledSecurity and Unknown, owners and members go through
            /// Graph.
            /// </summary>
            protected bool ExchangeGroup
            {
                get
                {
                    AzureADGroupType type = GroupType;
                    return type == AzureADGroupType.Distribution ||
                           type == AzureADGroupType.Security;
                }
            }

            /// <summary>
            /// Group counterpart of SaveUserToBackend. It saves through SaveGroups with a context
            /// that carries no domain, stamps whenChanged with UTC now, and reports save failures
            /// as warnings on the operation context.
            /// </summary>
            protected void SaveGroupToBackend(Group group, IList<string> props, bool updatePath, AdsPath parentPath = null)
            {
                var ctx = new SaveAzureADObjectContext(props, false, false, CancellationToken.None)
                {
                    WhenChangedToSet = DateTime.UtcNow,
                    ParentPath = parentPath
                };

                var backendStore = new AzureADObjectBackendStore(Data.Domain);
                backendStore.SaveGroups(new[] { group }, ctx);
                if (updatePath)
                {
                    AdsPath newPath = backendStore.GetObjectPathByAzureId(group.Id);
                    Data.SetPath(newPath);
                }

                AzureADExceptionHelper.AddFailuresAsWarnings(ctx.GetFailures(), Data.Context);
            }

            /// <summary>
            /// Builds either a NewDistributionGroupCommand or a SetDistributionGroupCommand from
            /// the Graph properties the binder set, then runs it. Every name in azureProperties
            /// must be one the method maps or one it knowingly ignores; any other name raises an
            /// error for that property before any command runs. On create, the return value is the
            /// ExternalDirectoryObjectId that Exchange reports, or group.Id when Exchange reports
            /// no result.
            /// </summary>
            protected string UpdateInExchange(Group group, IList<string> azureProperties, bool create)
            {
                ExceptionHelper.ThrowIfNull(group, nameof(group));

                IPowerShellCommand command;
                NewDistributionGroupCommand newDistrGroupCmd = null;
                MailEnabledGroupPropertySet pset;
                if (create)
                {
                    // The security switch comes from the cached group type, which is why a
                    // GroupTypes entry is ignored on create.
                    newDistrGroupCmd = new NewDistributionGroupCommand { Security = GroupType == AzureADGroupType.Security };
                    command = newDistrGroupCmd;
                    pset = newDistrGroupCmd.PropertySet;
                }
                else
                {
                    var setGroupCmd = new SetDistributionGroupCommand { Identity = Data.ObjectId, BypassSecurityGroupManagerCheck = true };
                    command = setGroupCmd;
                    pset = setGroupCmd.PropertySet;
                }

                string removeEmail = null;
                foreach (string prop in azureProperties)
                {
                    if (prop.Equals(AzureADExtensions.ExtractPropertyName<Group>(g => g.DisplayName), StringComparison.OrdinalIgnoreCase))
                    {
                        if (create)
                        {
                            // On create, the Exchange name is a fresh GUID in "N" format, which is
                            // 32 hex digits without hyphens. Only the display name carries the
                            // requested value.
                            pset.Name = Guid.NewGuid().ToString("N");
                        }
                        pset.DisplayName = group.DisplayName;
                    }
                    else if (prop.Equals(AzureADExtensions.ExtractPropertyName<Group>(g => g.Description), StringComparison.OrdinalIgnoreCase))
                    {
                        pset.Description = group.Description;
                    }
                    else if (prop.Equals(AzureADExtensions.ExtractPropertyName<Group>(g => g.Mail), StringComparison.OrdinalIgnoreCase))
                    {
                        pset.PrimarySmtpAddress = group.Mail;
                        // When an existing group gets a new address, the old mail value is kept
                        // for removal afterwards. It is not kept when it equals
                        // mailNickname@initial domain (IsMoeraAddress), so that address stays on
                        // the group.
                        if (!create)
                        {
                            string mail = AdsiHelper.GetAttributeValue(Data.Object, "mail", (string)null);
                            if (mail != null && !IsMoeraAddress(mail))
                            {
                                removeEmail = mail;
                            }
                        }
                        else if (string.IsNullOrEmpty(pset.Alias))
                        {
                            if (MailAddress.TryCreate(group.Mail, out MailAddress mailAddress))
                            {
                                pset.Alias = mailAddress.User;
                            }
                        }
                    }
                    else if (prop.Equals(AzureADExtensions.ExtractPropertyName<Group>(g => g.MailNickname), StringComparison.OrdinalIgnoreCase))
                    {
                        pset.Alias = group.MailNickname;
                    }
                    else if (prop.Equals(AzureADExtensions.ExtractPropertyName<Group>(g => g.AllowExternalSenders), StringComparison.OrdinalIgnoreCase))
                    {
                        // The value is inverted: AllowExternalSenders true sends
                        // RequireSenderAuthenticationEnabled false. A null AllowExternalSenders
                        // counts as false, so authentication becomes required.
                        pset.RequireSenderAuthenticationEnabled = !group.AllowExternalSenders.GetValueOrDefault();
                    }
                    else if (!create && prop.Equals(AzureADExtensions.ExtractPropertyName<Group>(g => g.HideFromAddressLists), StringComparison.OrdinalIgnoreCase))
                    {
                        pset.HiddenFromAddressListsEnabled = group.HideFromAddressLists.GetValueOrDefault();
                    }
                    else if (create && prop.Equals(AzureADExtensions.ExtractPropertyName<Group>(g => g.GroupTypes), StringComparison.OrdinalIgnoreCase))
                    {
                        // group type is set from command options
                    }
                    else if (prop.Equals(AzureADExtensions.ExtractPropertyName<Group>(g => g.SecurityEnabled), StringComparison.OrdinalIgnoreCase))
                    {
                        // do nothing
                    }
                    else if (!prop.Equals(AzureADExtensions.ExtractPropertyName<Group>(g => g.MailEnabled), StringComparison.OrdinalIgnoreCase))
                    {
                        var exc = new ComExceptionBuilder(ComHresult.FromWin32(8311)).CreateException();
                        throw AzureADExceptionHelper.HandleUpdateObjectException(group, exc, new[] { prop }, PropertyBinder);
                    }
                }

                // ExecuteCommand converts a failure into a COM exception, and the method stops
                // before the address removal or the result copy.
                ExecuteCommand(Data, command);

                // The old address is removed by a second Set command, which runs only after the
                // main command succeeded, so the new primary address is already in place.
                if (removeEmail != null)
                {
                    var cmd = new SetDistributionGroupCommand();
                    cmd.Identity = Data.ObjectId;
                    cmd.PropertySet.EmailAddressesRemove = new[] { removeEmail };
                    ExecuteCommand(Data, cmd);
                }

                // Values Exchange assigned during creation are copied onto the Graph object. Their
                // names are merged into azureProperties so that the caller's store save includes
                // them.
                if (create && newDistrGroupCmd.ResultPropertySet != null)
                {
                    MailEnabledGroupPropertySet resProps = newDistrGroupCmd.ResultPropertySet;
                    var newExAttrs = new List<string>();
                    if (!resProps.PrimarySmtpAddress.IsNullOrEmpty())
                    {
                        group.Mail = resProps.PrimarySmtpAddress;
                        newExAttrs.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.Mail));
                    }
                    if (!resProps.EmailAddresses.IsNullOrEmpty())
                    {
                        group.ProxyAddresses = new List<string>(resProps.EmailAddresses);
                        newExAttrs.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.ProxyAddresses));
                    }
                    if (!resProps.Alias.IsNullOrEmpty())
                    {
                        group.MailNickname = resProps.Alias;
                        newExAttrs.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.MailNickname));
                    }
                    if (resProps.WhenCreatedUtc != null)
                    {
                        group.CreatedDateTime = new DateTimeOffset(resProps.WhenCreatedUtc.Value);
                        newExAttrs.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.CreatedDateTime));
                    }
                    if (!newExAttrs.IsNullOrEmpty())
                    {
                        // Union drops duplicates case-insensitively. The list is cleared and
                        // refilled in place because the caller reports the same instance
                        // afterwards.
                        var azureProps = azureProperties.Union(newExAttrs, StringComparer.OrdinalIgnoreCase).ToList();
                        azureProperties.Clear();
                        foreach (string azureProp in azureProps)
                        {
                            azureProperties.Add(azureProp);
                        }
                    }

                    return newDistrGroupCmd.ResultPropertySet.ExternalDirectoryObjectId;
                }

                return group.Id;
            }

            protected bool IsMoeraAddress(string email)
            {
                string discoveryDomain = Data.Domain.VerifiedDomains.InitialDomain;
                return string.Concat(AdsiHelper.GetAttributeValue(Data.Object, "mailNickname", (string)null), "@", discoveryDomain)
                    .Equals(email, StringComparison.InvariantCultureIgnoreCase);
            }

            /// <summary>
            /// Applies all additions before any removal. Each DN is resolved to an Azure id, which
            /// throws for an unknown DN, and a failed call is rethrown with the owner's display
            /// name and the original HRESULT. The finally block saves only the DNs that succeeded,
            /// as one Append and one Delete, so after a failure midway the store still matches what
            /// Azure accepted.
            /// </summary>
            private void UpdateOwners(PropertyModification mod)
            {
                BuildDNMods(mod, Data, out IReadOnlyCollection<string> addDNs, out IReadOnlyCollection<string> removeDNs);
                if (addDNs.IsNullOrEmpty() && removeDNs.IsNullOrEmpty())
                {
                    return;
                }

                var backendStore = new AzureADObjectBackendStore(Data.Domain);

                List<string> addedDNs = null, deletedDNs = null;

                try
                {
                    if (!addDNs.IsNullOrEmpty())
                    {
                        foreach (string dn in addDNs)
                        {
                            string ownerId = backendStore.GetAzureId(dn, throwOnError: true);
                            try
                            {
                                AddOwner(ownerId);
                            }
                            catch (Exception exc)
                            {
                                string msg = ExceptionHelper.FormatMessage(
                                    DirectoryStrings.ErrorAssignOwnerTemplate,
                                    ObjectNameHelper.GetObjectNameForErrorMessage(dn),
                                    exc.Message);
                                throw new DirectoryComException(msg, ExceptionHelper.ExtractHResult(exc), exc);
                            }

                            if (addedDNs == null)
                            {
                                addedDNs = new List<string>(addDNs.Count);
                            }

                            addedDNs.Add(dn);
                        }
                    }

                    if (!removeDNs.IsNullOrEmpty())
                    {
                        foreach (string dn in removeDNs)
                        {
                            string ownerId = backendStore.GetAzureId(dn, throwOnError: true);
                            try
                            {
                                // If this change added any owner, the removal uses the
                                // owner-replication retry: up to 5 retries on 400, or on 404 for a
                                // new group. Otherwise only the new-object 404 retry applies.
                                bool retry = !addedDNs.IsNullOrEmpty();
                                RemoveOwner(ownerId, retry);
                            }
                            catch (Exception exc)
                            {
                                string msg = ExceptionHelper.FormatMessage(
                                    DirectoryStrings.ErrorRemoveOwnerTemplate,
                                    ObjectNameHelper.GetObjectNameForErrorMessage(dn),
                                    exc.Message);
                                throw new DirectoryComException(msg, ExceptionHelper.ExtractHResult(exc), exc);
                            }

                            if (deletedDNs == null)
                            {
                                deletedDNs = new List<string>(removeDNs.Count);
                            }

                            deletedDNs.Add(dn);
                        }
                    }
                }
                finally
                {
                    if (!addedDNs.IsNullOrEmpty())
                    {
                        var mod2 = new PropertyModification(
                            mod.PropertyName,
                            ADSTYPEENUM.ADSTYPE_DN_STRING,
                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                            addedDNs.Cast<object>().ToArray());
                        SaveModificationsOnBackend(backendStore, Data.ObjectPath, new[] { mod2 });
                    }

                    if (!deletedDNs.IsNullOrEmpty())
                    {
                        var mod2 = new PropertyModification(
                            mod.PropertyName,
                            ADSTYPEENUM.ADSTYPE_DN_STRING,
                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                            deletedDNs.Cast<object>().ToArray());
                        SaveModificationsOnBackend(backendStore, Data.ObjectPath, new[] { mod2 });
                    }
                }
            }

            /// <summary>
            /// Exchange groups get the owner through ManagedByAdd. Other groups get a Graph owner
            /// reference, with a 404 retry while the group is new. When the Graph call fails, the
            /// owner list is queried, and the error is swallowed only when the owner is confirmed
            /// present. A failed check (null) rethrows the original error. Exchange command errors
            /// are not checked this way.
            /// </summary>
            private void AddOwner(string ownerId)
            {
                if (ExchangeGroup)
                {
                    var cmd = new SetDistributionGroupCommand { Identity = Data.ObjectId, BypassSecurityGroupManagerCheck = true };
                    cmd.PropertySet.ManagedByAdd = new[] { ownerId };
                    ExecuteCommand(Data, cmd);
                }
                else
                {
                    try
                    {
                        var body = new ReferenceCreate { OdataId = ToOdataId(Data, ownerId) };
                        Data.Client.Groups[Data.ObjectId].Owners.Ref
                            .PostAsync(body, AddRetryOptionOnNewObjectNotExist).ToComException()
                            .ExecuteSync();
                    }
                    catch (COMException)
                    {
                        bool? isOwner = IsOwner(ownerId);
                        if (isOwner == null || !isOwner.Value)
                        {
                            throw;
                        }
                    }
                }
            }

            /// <summary>
            /// Mirror of AddOwner. A failed Graph removal is swallowed only when the owner query
            /// confirms the owner is gone; a failed query or an owner still present rethrows.
            /// </summary>
            private void RemoveOwner(string ownerId, bool retryOnOwnerReplicationDelay)
            {
                if (ExchangeGroup)
                {
                    var cmd = new SetDistributionGroupCommand { Identity = Data.ObjectId, BypassSecurityGroupManagerCheck = true };
                    cmd.PropertySet.ManagedByRemove = new[] { ownerId };
                    ExecuteCommand(Data, cmd);
                }
                else
                {
                    try
                    {
                        Action<RequestConfiguration<DefaultQueryParameters>> addopt = retryOnOwnerReplicationDelay
                            ? (Action<RequestConfiguration<DefaultQueryParameters>>)AddRetryOptionOnOwnerReplicationDelay
                            : AddRetryOptionOnNewObjectNotExist;
                        Data.Client.Groups[Data.ObjectId].Owners[ownerId].Ref
                            .DeleteAsync(addopt).ToComException()
                            .ExecuteSync();
                    }
                    catch (COMException)
                    {
                        bool? isOwner = IsOwner(ownerId);
                        if (isOwner == null || isOwner.Value)
                        {
                            throw;
                        }
                    }
                }
            }

            /// <summary>
            /// Same add-then-remove and save-what-succeeded pattern as UpdateOwners. Member
            /// failures are not wrapped here, and each added member passes CheckCanAddMember before
            /// the call is made.
            /// </summary>
            private void UpdateMembers(PropertyModification mod)
            {
                BuildDNMods(mod, Data, out IReadOnlyCollection<string> addDNs, out IReadOnlyCollection<string> removeDNs);
                if (addDNs.IsNullOrEmpty() && removeDNs.IsNullOrEmpty())
                {
                    return;
                }

                var backendStore = new AzureADObjectBackendStore(Data.Domain);

                List<string> addedDNs = null, deletedDNs = null;

                try
                {
                    if (!addDNs.IsNullOrEmpty())
                    {
                        foreach (string dn in addDNs)
                        {
                            string memberId = backendStore.GetAzureId(dn, throwOnError: true);
                            CheckCanAddMember(memberId, backendStore);
                            // allowRetry true permits one wait-and-retry inside AddMember when the
                            // member may simply not have propagated yet.
                            AddMember(memberId, dn, allowRetry: true);

                            if (addedDNs == null)
                            {
                                addedDNs = new List<string>(addDNs.Count);
                            }

                            addedDNs.Add(dn);
                        }
                    }

                    if (!removeDNs.IsNullOrEmpty())
                    {
                        foreach (string dn in removeDNs)
                        {
                            string memberId = backendStore.GetAzureId(dn, throwOnError: true);
                            RemoveMember(memberId);

                            if (deletedDNs == null)
                            {
                                deletedDNs = new List<string>(removeDNs.Count);
                            }

                            deletedDNs.Add(dn);
                        }
                    }
                }
                finally
                {
                    if (!addedDNs.IsNullOrEmpty())
                    {
                        var mod2 = new PropertyModification(
                            mod.PropertyName,
                            ADSTYPEENUM.ADSTYPE_DN_STRING,
                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND,
                            addedDNs.Cast<object>().ToArray());
                        SaveModificationsOnBackend(backendStore, Data.ObjectPath, new[] { mod2 });
                    }

                    if (!deletedDNs.IsNullOrEmpty())
                    {
                        var mod2 = new PropertyModification(
                            mod.PropertyName,
                            ADSTYPEENUM.ADSTYPE_DN_STRING,
                            ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE,
                            deletedDNs.Cast<object>().ToArray());
                        SaveModificationsOnBackend(backendStore, Data.ObjectPath, new[] { mod2 });
                    }
                }
            }

            /// <summary>
            /// For an Exchange-backed group, adding a MailEnabledSecurity or Distribution group as
            /// a member is refused before any call is made. The member's type is read from its
            /// stored object and is 0 when absent, which passes.
            /// </summary>
            private void CheckCanAddMember(string memberId, AzureADObjectBackendStore backendStore)
            {
                if (ExchangeGroup)
                {
                    IAdmObject memberObj = AdmObjectBinder.BindToObject(
                        backendStore.GetObjectPathByAzureId(memberId),
                        requiredAttributes: new[] { "adm-AzureGroupType" });
                    var targetMemberGroup = (AzureADGroupType)AdsiHelper.GetAttributeValue((IADsPropertyList)memberObj, "adm-AzureGroupType", 0);
                    if (targetMemberGroup == AzureADGroupType.MailEnabledSecurity ||
                        targetMemberGroup == AzureADGroupType.Distribution)
                    {
                        throw new DirectoryComException(DirectoryStrings.ErrorUnableToAddMember, ComHresult.FromWin32(8245));
                    }
                }
            }

            /// <summary>
            /// For a Graph group, a not-found error on a member that is an Exchange group created
            /// within 2 minutes makes the method wait for that group in Azure and try once more.
            /// For an Exchange group, Exchange's not-found error on a user created within 2 minutes
            /// makes it wait for the user in Exchange and retry once. Passing allowRetry false on
            /// the second call keeps this to a single retry. In all other cases, the error is
            /// swallowed only when a membership query confirms the member is present; otherwise it
            /// is converted and thrown.
            /// </summary>
            private void AddMember(string memberId, string memberDN, bool allowRetry)
            {
                try
                {
                    if (ExchangeGroup)
                    {
                        var cmd = new AddDistributionGroupMemberCommand
                        {
                            Identity = Data.ObjectId,
                            PropertySet = { BypassSecurityGroupManagerCheck = true, Member = memberId }
                        };
                        // skipExceptionConvert keeps the raw ExchangeOnlinePSException, so the
                        // catch below can test its remote exception type.
                        ExecuteCommand(Data, cmd, skipExceptionConvert: true);
                    }
                    else
                    {
                        var body = new ReferenceCreate { OdataId = ToOdataId(Data, memberId) };
                        // There is no ToComException here, so the original exception reaches
                        // IsResourceNotFoundException in the catch.
                        Data.Client.Groups[Data.ObjectId].Members.Ref.PostAsync(body, AddRetryOptionOnNewObjectNotExist).ExecuteSync();
                    }
                }
                catch (Exception exc)
                {
                    if (allowRetry)
                    {
                        if (!ExchangeGroup &&
                            AzureADExceptionHelper.IsResourceNotFoundException(exc) &&
                            IsRecentlyCreateExchangeGroup(memberDN))
                        {
                            WaitExchangeGroupAvailableInAzure(memberId);
                            AddMember(memberId, memberDN, allowRetry: false);
                            return;
                        }

                        if (ExchangeGroup && exc is ExchangeOnlinePSException exop &&
                            exop.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException") &&
                            IsRecentlyCreatedUser(memberDN))
                        {
                            WaitUserAvailableInExchange(memberId);
                            AddMember(memberId, memberDN, allowRetry: false);
                            return;
                        }
                    }

                    bool? isMember = IsMember(memberId);
                    if (isMember == null || !isMember.Value)
                    {
                        throw AzureADExceptionHelper.ToComException(exc);
                    }
                }
            }

            /// <summary>
            /// Tests if the specified Azure AD object is an Exchange group that has been created recently.
            /// </summary>
            /// <param name="dn"></param>
            /// <returns></returns>
            private static bool IsRecentlyCreateExchangeGroup(string dn)
            {
                if (string.IsNullOrEmpty(dn))
                {
                    return false;
                }

                // Any bind or read error counts as "not recent", so the caller falls back to its
                // normal error handling.
                try
                {
                    IADsPropertyList obj = (IADsPropertyList)AdmObjectBinder.BindToObject(
                        new AdsPath("Adaxes:", null, dn), requiredAttributes: new[] { "adm-AzureGroupType", "whenCreated" });
                    var groupType = (AzureADGroupType)AdsiHelper.GetAttributeValue<int>(obj, "adm-AzureGroupType", 0);
                    if (groupType != AzureADGroupType.Distribution &&
                        groupType != AzureADGroupType.Security)
                    {
                        return false;
                    }

                    DateTime? whenCreated = AdsiHelper.GetAttributeValue<DateTime?>(obj, "whenCreated", null);
                    if (whenCreated == null)
                    {
                        return false;
                    }

                    // For example, an object created 90 seconds ago gives true, and one created 3
                    // minutes ago gives false. The stored whenCreated is subtracted from UTC now.
                    return DateTime.UtcNow - whenCreated.Value < recentlyCreatedObjectInterval;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Polls a GET for the group's display name only, with WaitObjectAvailableInAzure's
            /// defaults of 20 attempts 1 second apart. The polling stops early on success or on any
            /// error other than not-found, and returns without error if the group never appears.
            /// </summary>
            private void WaitExchangeGroupAvailableInAzure(string groupId)
            {
                WaitObjectAvailableInAzure(
                    () =>
                    {
                        GroupItemRequestBuilder req = Data.Client.Groups[groupId];
                        void Config(RequestConfiguration<Microsoft.Graph.Beta.Groups.Item.GroupItemRequestBuilder.GroupItemRequestBuilderGetQueryParameters> config)
                        {
                            config.QueryParameters.Select = new[] { AzureADExtensions.ExtractPropertyName<Group>(g => g.DisplayName) };
                        }

                        req.GetAsync(Config).ExecuteSync();
                    });
            }

            /// <summary>
            /// Finds the object with a DN search instead of binding to it. Only user and
            /// inetOrgPerson objects qualify, a missing result or missing whenCreated gives false,
            /// and any error also gives false.
            /// </summary>
            private bool IsRecentlyCreatedUser(string dn)
            {
                if (string.IsNullOrEmpty(dn))
                {
                    return false;
                }

                try
                {
                    var path = new AdsPath("Adaxes:", null, dn);

                    IList<AdmSearchResult> searchRes = InterForestQueries.FindObjects(new[] { path }, new[] { "whenCreated", "objectClass" });
                    if (searchRes.Count == 0)
                    {
                        return false;
                    }

                    AdmSearchResult res = searchRes[0];
                    if (!(StringComparer.OrdinalIgnoreCase.Equals(res.ObjectType, "user") ||
                        StringComparer.OrdinalIgnoreCase.Equals(res.ObjectType, "inetOrgPerson")))
                    {
                        return false;
                    }

                    DateTime? whenCreated = res.GetValue<DateTime?>("whenCreated");
                    if (whenCreated == null)
                    {
                        return false;
                    }

                    return DateTime.UtcNow - whenCreated.Value < recentlyCreatedObjectInterval;
                }
                catch
                {
                    return false;
                }
            }

            /// <summary>
            /// Makes up to 30 GetUserCommand probes. The first 15 each wait 1 second beforehand and
            /// the rest wait 2 seconds, about 45 seconds in all. Probing stops on success or on any
            /// error other than Exchange's not-found; the following AddMember call decides the
            /// outcome either way.
            /// </summary>
            private void WaitUserAvailableInExchange(string objectId)
            {
                var cmd = new GetUserCommand { Identity = objectId };
                int attemptsNumber = 30;
                for (int i = 0; i < attemptsNumber; i++)
                {
                    System.Threading.Thread.Sleep(i < attemptsNumber / 2 ? 1000 : 2000);
                    try
                    {
                        ExecuteCommand(Data, cmd, skipExceptionConvert: true);
                    }
                    catch (ExchangeOnlinePSException exop) when (exop.IsRemoteExceptionInstanceOf("Microsoft.Exchange.Configuration.Tasks.ManagementObjectNotFoundException"))
                    {
                        // try again
                        continue;
                    }
                    catch (Exception)
                    {
                        // break now, error will be handled when calling add group member
                    }

                    break;
                }
            }

            /// <summary>
            /// A failed removal is swallowed only when the membership query confirms the member is
            /// gone. Exchange errors reach the COMException catch already converted by
            /// ExecuteCommand.
            /// </summary>
            private void RemoveMember(string memberId)
            {
                try
                {
                    if (ExchangeGroup)
                    {
                        var cmd = new RemoveDistributionGroupMemberCommand
                        {
                            Identity = Data.ObjectId,
                            PropertySet = { BypassSecurityGroupManagerCheck = true, Member = memberId }
                        };
                        ExecuteCommand(Data, cmd);
                    }
                    else
                    {
                        Data.Client.Groups[Data.ObjectId].Members[memberId].Ref
                            .DeleteAsync(AddRetryOptionOnNewObjectNotExist).ToComException()
                            .ExecuteSync();
                    }
                }
                catch (COMException)
                {
                    bool? isMember = IsMember(memberId);
                    if (isMember == null || isMember.Value)
                    {
                        throw;
                    }
                }
            }

            /// <summary>
            /// Turns one ADSI modification of a DN-valued property into DNs to add and DNs to
            /// remove; either output may be null. Delete and Append pass their values through, and
            /// Clear removes every current value. Update computes the difference against the
            /// current values. Any other control code raises a COM error.
            /// </summary>
            internal static void BuildDNMods(
                PropertyModification mod, AzureADOperationData data,
                out IReadOnlyCollection<string> addDNs, out IReadOnlyCollection<string> removeDNs)
            {
                addDNs = null;
                removeDNs = null;

                // Clear ignores the modification's values. Every other code casts each value to
                // string, which throws on a non-string value.
                string[] values = mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR ? null : mod.Values.Cast<string>().ToArray();
                switch (mod.ControlCode)
                {
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
                        removeDNs = values;
                        break;
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                        addDNs = values;
                        break;
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
                        string[] existing = AdsiHelper.GetAttributeValues<string>(data.Object, mod.PropertyName);
                        removeDNs = existing;
                        break;
                    case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                        string[] existing2 = AdsiHelper.GetAttributeValues<string>(data.Object, mod.PropertyName);
                        // With no current values, Update simply adds every new value.
                        if (existing2.IsNullOrEmpty())
                        {
                            addDNs = values;
                            break;
                        }

                        // New values are first changed from special to regular DNs. Then both the
                        // new and the current values are mapped to Azure DNs, so an on-premises DN
                        // and its synced Azure DN compare equal. Example: current {A,B} and new
                        // {B,C} give add {C} and remove {A}.
                        var currentDnsInternal = new HashSet<DN>(ConvertToAzureDNs(ConvertToRegularDNs(values), data));
                        List<DN> dnsToAdd = ConvertToAzureDNs(existing2, data);

                        List<string> remove = null;
                        foreach (DN dn in dnsToAdd)
                        {
                            if (currentDnsInternal.Contains(dn))
                            {
                                currentDnsInternal.Remove(dn);
                            }
                            else
                            {
                                if (remove == null)
                                {
                                    remove = new List<string>();
                                }
                                remove.Add(dn.ToString());
                            }
                        }

                        // Whatever remains in the set of new DNs was not current and must be
                        // added; the result is null when nothing remains.
                        addDNs = currentDnsInternal.IsNullOrEmpty() ? null : currentDnsInternal.Select(c => c.ToString()).ToArray();
                        removeDNs = remove?.ToArray();
                        break;
                    default:
                        throw new ComExceptionBuilder(unchecked((int)0x80005008)).CreateException();
                }
            }

            /// <summary>
            /// Converts special Azure AD DNs to regular Azure AD DNs for internal operations.
            /// </summary>
            /// <param name="dns">Original special Azure AD DNs.</param>
            /// <returns>Regular Azure AD DNs.</returns>
            private static List<string> ConvertToRegularDNs(IReadOnlyCollection<string> dns)
            {
                if (dns.IsNullOrEmpty())
                {
                    return null;
                }

                var regDns = new List<string>(dns.Count);
                foreach (string dn in dns)
                {
                    if (DN.IsSpecial(dn))
                    {
                        string regDn = AdsiHelper.ConvertToRegularDN(dn);
                        // A special DN that converts to nothing is kept unchanged instead of being
                        // dropped.
                        if (!string.IsNullOrEmpty(regDn))
                        {
                            regDns.Add(regDn);
                            continue;
                        }
                    }

                    regDns.Add(dn);
                }

                return regDns;
            }

            /// <summary>
            /// DNs in the same domain as the modified object are kept as given. DNs from another
            /// domain are replaced by the DN of their synced Azure object when the on-premises
            /// connector finds one, and otherwise kept as given. The output keeps the input order.
            /// </summary>
            private static List<DN> ConvertToAzureDNs(IReadOnlyCollection<string> dns, AzureADOperationData data)
            {
                string domainName = Transform.ExtractDomainNameFromDN(data.Object.ObjectInfo.DN);
                var converted = new List<DN>(dns.Count);
                foreach (string dn in dns)
                {
                    var aDN = new DN(dn);
                    string aDomainName = Transform.ExtractDomainNameFromDN(aDN);
                    if (aDomainName.Equals(domainName, StringComparison.OrdinalIgnoreCase))
                    {
                        converted.Add(aDN);
                    }
                    else
                    {
                        OnPremiseDirectoryConnector connector = DirectoryConnectorProvider.Instance.OnPremiseConnector;
                        var path = new AdsPath("Adaxes:", aDomainName, dn);
                        AdmSearchResult azureObj = connector.GetAzureADSyncedObject(path, null, true, data.Context);
                        converted.Add(azureObj == null ? aDN : new DN(azureObj.AdsPath.DN));
                    }
                }

                return converted;
            }

            /// <summary>
            /// Counts the group's owners whose id equals ownerId, using $count and a filter sent
            /// with ConsistencyLevel eventual. Single quotes in the id are doubled for the OData
            /// literal, so a'b becomes 'a''b'. Returns null when the query fails; callers read null
            /// as "cannot confirm".
            /// </summary>
            private bool? IsOwner(string ownerId)
            {
                try
                {
                    string countQuery = "id eq '" + ownerId?.Replace("'", "''") + "'";
                    long? count = Data.Client.Groups[Data.ObjectId].Owners
                        .GetAsync(config =>
                        {
                            config.QueryParameters.Count = true;
                            config.QueryParameters.Filter = countQuery;
                            config.Headers["ConsistencyLevel"] = new[] { "eventual" };
                        }).ExecuteSync().OdataCount;
                    return count != 0;
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Membership counterpart of IsOwner: same filtered count and quoting, and null on any
            /// failure.
            /// </summary>
            private bool? IsMember(string memberId)
            {
                try
                {
                    string countQuery = "id eq '" + memberId?.Replace("'", "''") + "'";
                    long? count = Data.Client.Groups[Data.ObjectId].Members
                        .GetAsync(config =>
                        {
                            config.QueryParameters.Count = true;
                            config.QueryParameters.Filter = countQuery;
                            config.Headers["ConsistencyLevel"] = new[] { "eventual" };
                        }).ExecuteSync().OdataCount;

                    return count != 0;
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Lets Graph's retry handler repeat a request only on a 404 while
            /// IsGroupBeingModifiedRecentlyCreated holds. The handler's default delay and retry
            /// count apply.
            /// </summary>
            private void AddRetryOptionOnNewObjectNotExist(RequestConfiguration<DefaultQueryParameters> request)
            {
                request.Options.Add(new RetryHandlerOption
                {
                    ShouldRetry = (_, _, response) =>
                    {
                        return response.StatusCode == HttpStatusCode.NotFound && IsGroupBeingModifiedRecentlyCreated();
                    },
                });
            }

            /// <summary>
            /// Retry option for owner removals after owners were added in the same change, using
            /// the 2-second delay and the limit of 5 retries.
            /// </summary>
            private void AddRetryOptionOnOwnerReplicationDelay(RequestConfiguration<DefaultQueryParameters> request)
            {
                request.Options.Add(new RetryHandlerOption
                {
                    Delay = removeOwnerRetryDelaySeconds,
                    MaxRetry = removeOwnerMaxRetryCount,
                    ShouldRetry = (_, _, response) =>
                    {
                        return ShouldRetryRemoveOwner(response);
                    },
                });
            }

            /// <summary>
            /// A 400 is always retried, a 404 only while the group counts as recently created, and
            /// every other status stops the retries.
            /// </summary>
            private bool ShouldRetryRemoveOwner(HttpResponseMessage response)
            {
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    // Do not rely on particular API error message even if it contains helpful details.
                    return true;
                }
                else if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return IsGroupBeingModifiedRecentlyCreated();
                }

                return false;
            }

            /// <summary>
            /// True when the stored adm-AzureWhenCreated is missing (read as MinValue) or less than
            /// 2 minutes before UTC now, and false when reading fails. Because a missing date
            /// counts as recent, 404s on such groups are retried.
            /// </summary>
            private bool IsGroupBeingModifiedRecentlyCreated()
            {
                var backendStore = new AzureADObjectBackendStore(Data.Domain);
                try
                {
                    DateTime whenCreated = backendStore.GetPropertyValue(Data.ObjectPath, "adm-AzureWhenCreated", DateTime.MinValue);
                    DateTime now = DateTime.UtcNow;
                    if (whenCreated == DateTime.MinValue || now.Subtract(whenCreated) < recentlyCreatedObjectInterval)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    // Nothing to do in case of error.
                }

                return false;
            }
        }
    }
}
