/*
 * Creates a new Azure AD object (a user, a resource mailbox, a group or an organizational unit)
 * from a set of directory property modifications. Execute filters the modifications and fills in
 * required values the caller left out. It records the object type, parent path, group type and
 * resource mailbox type in fields, then hands control to the base executor. UserOps and GroupOps
 * create the object through Graph or Exchange and save it to the backend, while
 * ExecuteOnBackendObject creates organizational units through the backend store. After creation, a
 * Syncer pulls back generated properties, some at once with retries and some on a background
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security;
using Microsoft.Graph.Beta.Models;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange.Operations;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;


namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    internal class CreateAzureADObjectExecutor : PropertyModificationExecutorBase
    {
        /// <summary>
        /// State for one request: Execute writes these fields before calling base.Execute, and the
        /// overrides below read them, so the instance holds the values of the latest Execute call.
        /// </summary>
        private AdsPath parentPath;
        private string objectType;
        /// <summary>
        /// Null until an adm-AzureGroupType modification is seen; Execute rejects a group while
        /// this is still null, so for groups CreateGroupOps always reads a value the caller gave.
        /// </summary>
        private AzureADGroupType? groupType;
        /// <summary>
        /// Set only for adm-RoomMailbox and adm-EquipmentMailbox; a non-null value switches UserOps
        /// from a Graph user post to mailbox creation through NewMailboxCommand.
        /// </summary>
        private ResourceMailboxType? resourceMailboxType;
        private Syncer syncer;


        public override void Execute(AdsPath objectPath,
                                     IReadOnlyCollection<PropertyModification> modifications,
                                     AzureADDirectoryConnector connector,
                                     DirectoryConnectorOperationContext context)
        {
            Data = new AzureADOperationData((AzureADManagedDomain)ManagedDomainServices.GetManagedDomainFor(objectPath, false), connector, context);
            // Throws DirectoryObjectNotFoundException when the parent container is missing, before
            // any modification is examined.
            parentPath = GetParentPath(objectPath);

            if (modifications == null)
                modifications = Array.Empty<PropertyModification>();

            // These flags note which properties the caller supplied, so the defaults below are
            // added only for missing values.
            bool addName = false;
            bool addMailNickname = false;
            string upn = null;
            bool isAssignableToRole = false;
            bool hasSecurityEnabled = false;

            var mods = new List<PropertyModification>();

            foreach (var mod in modifications)
            {
                // A delete or clear has nothing to act on in an object that doesn't exist yet, so
                // it is dropped instead of forwarded.
                if (mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE
                    || mod.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    continue;
                }

                // objectClass is consumed here and kept out of mods; it only selects the object
                // type and the creation path.
                if (mod.PropertyName.Equals("objectClass", StringComparison.OrdinalIgnoreCase))
                {
                    objectType = mod.GetValue<string>();
                    continue;
                }

                mods.Add(mod);

                // For name, mailNickname and adm-AzureSecurityEnabled only their presence is
                // recorded. The UPN, group type and role-assignable flag keep their values because
                // the defaults depend on them. A later modification of the same property
                // overwrites an earlier value.
                if (mod.PropertyName.Equals("name", StringComparison.OrdinalIgnoreCase))
                    addName = true;
                else if (mod.PropertyName.Equals("mailNickname", StringComparison.OrdinalIgnoreCase))
                    addMailNickname = true;
                else if (mod.PropertyName.Equals("userPrincipalName", StringComparison.OrdinalIgnoreCase))
                    upn = mod.GetValue<string>();
                else if (mod.PropertyName.Equals("adm-AzureGroupType", StringComparison.OrdinalIgnoreCase))
                    groupType = mod.GetValue<AzureADGroupType>();
                else if (mod.PropertyName.Equals("isAssignableToRole", StringComparison.OrdinalIgnoreCase))
                    isAssignableToRole = mod.GetValue<bool>();
                else if (mod.PropertyName.Equals("adm-AzureSecurityEnabled", StringComparison.OrdinalIgnoreCase))
                    hasSecurityEnabled = true;
            }

            // Without an objectClass modification the kind of object is unknown, so creation is
            // refused with a COM error built from Win32 code 8315.
            if (objectType.IsNullOrEmpty())
                throw new ComExceptionBuilder(Interop.ComHresult.FromWin32(8315), (Exception)null).CreateException();

            // When no name is given, the value of the leaf RDN of objectPath is used; for a DN
            // starting with CN=Lab,OU=Staff the added name is Lab.
            if (!addName)
            {
                var dn = new Adaxes.Ldap.DN(objectPath.DN);
                string name = dn.Leaf.Value;
                mods.Add(new PropertyModification("name", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, name));
            }

            // A user without an explicit mailNickname gets the user-name part PrincipalCracker
            // extracts from the UPN; nothing is added when the UPN is missing or yields an empty
            // user name.
            if (objectType.Equals("user", StringComparison.OrdinalIgnoreCase) && !addMailNickname && !string.IsNullOrEmpty(upn))
            {
                var pc = new Utils.PrincipalCracker(upn);
                string mailNickname = pc.Username;
                if (!string.IsNullOrEmpty(mailNickname))
                {
                    mods.Add(new PropertyModification("mailNickname", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, mailNickname));
                }
            }

            // A group requires adm-AzureGroupType; the error names that property by its display
            // name for the current object type.
            if (objectType.Equals("group", StringComparison.OrdinalIgnoreCase))
            {
                if (!groupType.HasValue)
                {
                    string groupTypeDisplayName = PropertyNameHelper.GetDisplayName("adm-AzureGroupType", objectType, ServiceContext.Instance, null);
                    string message = ExceptionHelper.FormatMessage(Strings.ErrorPropertyNotSetTemplate, groupTypeDisplayName);
                    throw new Adsi.Exceptions.DirectoryComException(message, Interop.ComHresult.FromWin32(8316), null);
                }

                // A security group without an explicit mailNickname gets one formatted from
                // Guid.Empty with the D format, so a nickname value is always sent.
                if (groupType == AzureADGroupType.Security && !addMailNickname)
                {
                    string emptyValue = Guid.Empty.ToString("D");
                    mods.Add(new PropertyModification("mailNickname", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, emptyValue));
                }

                // A role-assignable Microsoft 365 group gets adm-AzureSecurityEnabled set to true,
                // unless the caller supplied that property with any value.
                if (groupType == AzureADGroupType.Microsoft365 && isAssignableToRole && !hasSecurityEnabled)
                {
                    mods.Add(new PropertyModification("adm-AzureSecurityEnabled", ADSTYPEENUM.ADSTYPE_BOOLEAN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, true));
                }
            }

            // Resource mailboxes keep their own objectType for the base executor;
            // resourceMailboxType alone records the kind, and any type other than adm-RoomMailbox
            // here becomes Equipment.
            if (objectType.Equals("adm-RoomMailbox", StringComparison.OrdinalIgnoreCase)
                || objectType.Equals("adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase))
            {
                resourceMailboxType = objectType.Equals("adm-RoomMailbox", StringComparison.OrdinalIgnoreCase)
                    ? ResourceMailboxType.Room
                    : ResourceMailboxType.Equipment;
            }

            // The Syncer is built from the final list, after the defaults are added. It must exist
            // before base.Execute because both ops constructors reject a null syncer.
            syncer = new Syncer(objectType, mods);
            base.Execute(objectPath, mods, connector, context);
        }


        protected override string GetObjectType()
        {
            return objectType;
        }


        protected override IExecutorOps<User> CreateUserOps()
        {
            return new UserOps(parentPath, syncer, resourceMailboxType, Data);
        }


        protected override IExecutorOps<Group> CreateGroupOps()
        {
            return new GroupOps(parentPath, groupType.GetValueOrDefault(), syncer, Data);
        }


        /// <summary>
        /// Only organizational units are accepted on this path; any other type fails with a COM
        /// error built from Win32 code 8454.
        /// </summary>
        protected override void ExecuteOnBackendObject(IReadOnlyCollection<PropertyModification> modifications)
        {
            if (!objectType.Equals("organizationalUnit", StringComparison.OrdinalIgnoreCase))
            {
                throw new ComExceptionBuilder(Interop.ComHresult.FromWin32(8454), (Exception)null).CreateException();
            }

            var propertiesToSet = new List<PropertyModification>(modifications.Count - 1);
            string rdn = null;
            foreach (var mod in modifications)
            {
                // The name modification supplies the OU's RDN, built with the ou attribute type,
                // instead of being stored as a property.
                if (mod.PropertyName.Equals("name", StringComparison.OrdinalIgnoreCase))
                {
                    rdn = new Adaxes.Ldap.Rdn("ou", mod.GetValue<string>()).ToString();
                    continue;
                }

                // objectClass is skipped because CreateOU already creates an OU; every other
                // modification becomes one of its properties.
                if (mod.PropertyName.Equals("objectClass", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                propertiesToSet.Add(mod);
            }

            // CreateOU places the OU under the parent that GetParentPath checked, and the path it
            // returns is stored in Data.
            var store = new Store.AzureADObjectBackendStore(Data.Domain);
            var path = store.CreateOU(rdn, parentPath, propertiesToSet);
            Data.SetPath(path);
        }


        /// <summary>
        /// Resolves the parent of objectPath and throws DirectoryObjectNotFoundException when it
        /// doesn't exist, naming the parent in the message.
        /// </summary>
        private static AdsPath GetParentPath(AdsPath objectPath)
        {
            AdsPath parentPath = AdsiHelper.GetObjectParent(objectPath);
            if (!AdsiHelper.DoesObjectExist(parentPath))
            {
                string parentName = Utils.ObjectNameHelper.GetObjectNameForErrorMessage(parentPath.ToString());
                var message = ExceptionHelper.FormatMessage(AdsiStrings.ErrorObjectNotExistTemplate, parentName);
                throw new Adsi.Exceptions.DirectoryObjectNotFoundException(message);
            }

            return parentPath;
        }


        /// <summary>
        /// Creates either a Graph user or an Exchange resource mailbox, then runs the shared Syncer
        /// once the user is created.
        /// </summary>
        private class UserOps : UserExecutorOps
        {
            private readonly AdsPath parentPath;
            private readonly Syncer syncer;
            private readonly ResourceMailboxType? resourceMailboxType;


            public UserOps(AdsPath parentPath, Syncer syncer, ResourceMailboxType? resourceMailboxType, AzureADOperationData data) :
                base(data)
            {
                this.parentPath = parentPath;
                this.syncer = syncer ?? throw new ArgumentNullException(nameof(syncer));
                this.resourceMailboxType = resourceMailboxType;
            }


            /// <summary>
            /// The Graph object starts empty; mods are not read here.
            /// </summary>
            public override User CreateGraphObject(IReadOnlyList<PropertyModification> mods)
            {
                return new User();
            }


            /// <summary>
            /// The creation path depends on resourceMailboxType; both paths save the result to the
            /// backend with the true flag and parentPath.
            /// </summary>
            public override void Update(User obj, IList<string> azureProperties)
            {
                if (resourceMailboxType.HasValue)
                {
                    CreateResourceMailbox(obj, azureProperties);
                    return;
                }
                CreateUser(obj, azureProperties);
            }


            /// <summary>
            /// Patches the user identified by Data.ObjectId. Any failure is only logged as a
            /// warning, so a failed patch doesn't fail the creation.
            /// </summary>
            public override void UpdateExternalSources(User obj, IList<string> azureProperties)
            {
                try
                {
                    Data.Client.Users[Data.ObjectId]
                        .PatchAsync(obj)
                        .HandleUpdateObjectException(obj, azureProperties, PropertyBinder)
                        .ExecuteSync();

                    // The id is set after the patch and before saving, so the saved object carries
                    // the id of the Graph user that was patched.
                    obj.Id = Data.ObjectId;

                    SaveUserToBackend(obj, azureProperties, false, null);
                }
                catch (Exception exception)
                {
                    Data.Context.LogWarning(exception.Message);
                }
            }


            /// <summary>
            /// Errors from the base handling of special properties are turned into warnings in the
            /// same way.
            /// </summary>
            public override void UpdateSpecialProperties(IReadOnlyList<PropertyModification> mods)
            {
                try
                {
                    base.UpdateSpecialProperties(mods);
                }
                catch (Exception exception)
                {
                    Data.Context.LogWarning(exception.Message);
                }
            }


            /// <summary>
            /// The Syncer calls SyncUser with its property lists; a failure is logged after the
            /// cache-synchronization message instead of being thrown.
            /// </summary>
            public override void OnAfterUpdate(IReadOnlyList<string> properties)
            {
                try
                {
                    syncer.Do((props, setWhenChanged) => AzureADPropertySyncer.SyncUser(Data, props, setWhenChanged));
                }
                catch (Exception exc)
                {
                    string message = DirectoryStrings.ErrorSynchronizeCache + ' ' + exc.Message;
                    Data.Context.LogWarning(message);
                }
            }


            /// <summary>
            /// Read-only status follows the on-create rules, because these ops only create objects.
            /// </summary>
            public override bool IsPropertyReadOnly(AttributeType property)
            {
                return AzureADUtils.IsPropertyReadOnlyOnCreate(property);
            }


            private void CreateUser(User obj, IList<string> azureProperties)
            {
                // AccountEnabled becomes false when the caller left it unset; an explicit true or
                // false is kept.
                obj.AccountEnabled ??= false;

                // The object Graph returns from the post, not obj, is saved together with the
                // requested property names.
                var createdObj = Data.Client.Users
                    .PostAsync(obj)
                    .ToComException()
                    .ExecuteSync();

                SaveUserToBackend(createdObj, azureProperties, true, parentPath);
            }


            private void CreateResourceMailbox(User obj, IList<string> azureProperties)
            {
                // Exactly one of Room or Equipment is true. The display name is the account name,
                // and the password is null when the user has no profile password.
                var cmdlet = new NewMailboxCommand
                {
                    AccountName = obj.DisplayName,
                    Room = resourceMailboxType.Value == ResourceMailboxType.Room,
                    Equipment = resourceMailboxType.Value == ResourceMailboxType.Equipment,
                    RoomMailboxPassword = CreateSecurePassword(obj)
                };
                ExecuteCommand(Data, cmdlet, false);

                // The command's ExternalDirectoryObjectId is the id used both for the patch and
                // for the saved object.
                string userId = cmdlet.ExternalDirectoryObjectId;

                // obj is patched rather than posted because the command already created the user;
                // the patch runs inside WaitObjectAvailableInAzure with the arguments 20 and 1000.
                WaitObjectAvailableInAzure(() =>
                {
                    Data.Client.Users[userId]
                        .PatchAsync(obj)
                        .HandleUpdateObjectException(obj, azureProperties, PropertyBinder)
                        .ExecuteSync();
                }, 20, 1000);

                obj.Id = userId;
                SaveUserToBackend(obj, azureProperties, true, parentPath);
            }


            /// <summary>
            /// Returns null for a missing profile, a null password or an empty string; otherwise it
            /// converts the text into a SecureString.
            /// </summary>
            private static SecureString CreateSecurePassword(User user)
            {
                var pwd = user.PasswordProfile?.Password;
                if (!string.IsNullOrEmpty(pwd))
                    return AdsiConvert.ConvertToSecureString(pwd);

                return null;
            }
        }


        /// <summary>
        /// The group type is fixed at construction and exposed to the base class through GroupType.
        /// </summary>
        private class GroupOps : GroupExecutorOps
        {
            private readonly AdsPath parentPath;
            private readonly AzureADGroupType groupType;
            private readonly Syncer syncer;

            protected override AzureADGroupType GroupType => groupType;


            public GroupOps(AdsPath parentPath, AzureADGroupType groupType, Syncer syncer, AzureADOperationData data)
                : base(data)
            {
                this.parentPath = parentPath;
                this.groupType = groupType;
                this.syncer = syncer ?? throw new ArgumentNullException(nameof(syncer));
            }


            public override Group CreateGraphObject(IReadOnlyList<PropertyModification> mods)
            {
                return new Group();
            }


            /// <summary>
            /// ExchangeGroup chooses between UpdateInExchange, which returns the new id, and a
            /// Graph post.
            /// </summary>
            public override void Update(Group obj, IList<string> azureProperties)
            {
                Group createdObj;
                IList<string> azurePropertiesToSave;
                if (ExchangeGroup)
                {
                    var objId = UpdateInExchange(obj, azureProperties, true);
                    obj.Id = objId;

                    createdObj = obj;
                    azurePropertiesToSave = azureProperties;
                }
                else
                {
                    createdObj = Data.Client.Groups
                        .PostAsync(obj)
                        .ToComException()
                        .ExecuteSync();

                    // A copy is extended with CreatedDateTime, so the caller's list is left
                    // unchanged while the save also records the creation time Graph returned.
                    azurePropertiesToSave = new List<string>(azureProperties);
                    azurePropertiesToSave.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.CreatedDateTime));
                }

                SaveGroupToBackend(createdObj, azurePropertiesToSave, true, parentPath);
            }


            public override void UpdateExternalSources(Group obj, IList<string> azureProperties)
            {
                try
                {
                    Data.Client.Groups[Data.ObjectId]
                        .PatchAsync(obj)
                        .HandleUpdateObjectException(obj, azureProperties, PropertyBinder)
                        .ExecuteSync();

                    obj.Id = Data.ObjectId;

                    // Unlike the user version, parentPath is passed along with the false flag.
                    SaveGroupToBackend(obj, azureProperties, false, parentPath);
                }
                catch (Exception exception)
                {
                    Data.Context.LogWarning(exception.Message);
                }
            }


            public override void UpdateSpecialProperties(IReadOnlyList<PropertyModification> mods)
            {
                try
                {
                    base.UpdateSpecialProperties(mods);
                }
                catch (Exception exception)
                {
                    Data.Context.LogWarning(exception.Message);
                }
            }


            public override void OnAfterUpdate(IReadOnlyList<string> properties)
            {
                try
                {
                    // Same handling as for users, but the Syncer invokes SyncGroup.
                    syncer.Do((props, setWhenChanged) => AzureADPropertySyncer.SyncGroup(Data, props, setWhenChanged));
                }
                catch (Exception exc)
                {
                    string message = DirectoryStrings.ErrorSynchronizeCache + ' ' + exc.Message;
                    Data.Context.LogWarning(message);
                }
            }


            public override bool IsPropertyReadOnly(AttributeType property)
            {
                return AzureADUtils.IsPropertyReadOnlyOnCreate(property);
            }
        }


        private class Syncer
        {
            /// <summary>
            /// Maps each Graph property name to whether it is synced in the background (true) or at
            /// once (false).
            /// </summary>
            private readonly Dictionary<string, bool> extraPropertiesToSync;


            /// <summary>
            /// Microsoft 365 groups get the larger set. Every other case, including users and
            /// security groups, uses the default set holding only CreatedDateTime, so the
            /// dictionary is never empty after construction.
            /// </summary>
            public Syncer(string objectType, IReadOnlyCollection<PropertyModification> mods)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(objectType, "objectType");

                if (objectType.Equals("group", StringComparison.OrdinalIgnoreCase)
                    && FindGroupType(mods) == AzureADGroupType.Microsoft365)
                {
                    extraPropertiesToSync = m365GroupSyncProperties.Value;
                }
                if (extraPropertiesToSync.IsNullOrEmpty())
                {
                    extraPropertiesToSync = defaultSyncProperties.Value;
                }
            }


            public void Do(Action<IReadOnlyList<string>, bool> sync)
            {
                if (extraPropertiesToSync.IsNullOrEmpty())
                    return;

                // asyncProps is created lazily and stays null when no entry asks for background
                // sync.
                List<string> asyncProps = null;
                var syncProps = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var propKVP in extraPropertiesToSync)
                {
                    if (propKVP.Value)
                    {
                        if (asyncProps == null)
                        {
                            asyncProps = new List<string>();
                        }
                        asyncProps.Add(propKVP.Key);
                    }
                    else
                    {
                        syncProps.Add(propKVP.Key);
                    }
                }

                // A fixed pause of 50 ms precedes the first attempt.
                System.Threading.Thread.Sleep(50);

                if (syncProps.Count > 0)
                {
                    // Immediate properties get up to three attempts, with 100 ms after each
                    // failure and setWhenChanged true. If all three attempts fail, the error is
                    // swallowed and Do still goes on to the background part.
                    for (int i = 0; i < 3; ++i)
                    {
                        try
                        {
                            sync.Invoke(syncProps.ToList(), true);
                        }
                        catch
                        {
                            System.Threading.Thread.Sleep(100);
                            continue;
                        }

                        break;
                    }
                }

                if (!asyncProps.IsNullOrEmpty())
                {
                    // Background properties are synced on a thread-pool thread with setWhenChanged
                    // false. It makes up to ten attempts, each preceded by a 1-second sleep, so
                    // success takes 1 to 10 seconds and a final failure is never reported. For a
                    // Microsoft 365 group these are the last four properties of its set.
                    System.Threading.ThreadPool.QueueUserWorkItem(_ =>
                    {
                        for (int i = 0; i < 10; ++i)
                        {
                            try
                            {
                                System.Threading.Thread.Sleep(1000);
                                sync.Invoke(asyncProps, false);
                            }
                            catch
                            {
                                continue;
                            }

                            break;
                        }
                    });
                }
            }


            /// <summary>
            /// Returns the first adm-AzureGroupType value in mods, or Security when there is none,
            /// so a missing type never selects the Microsoft 365 set.
            /// </summary>
            private static AzureADGroupType FindGroupType(IEnumerable<PropertyModification> mods)
            {
                foreach (var mod in mods)
                {
                    if (mod.PropertyName.Equals("adm-AzureGroupType", StringComparison.OrdinalIgnoreCase))
                    {
                        return mod.GetValue<AzureADGroupType>();
                    }
                }
                return AzureADGroupType.Security;
            }


            /// <summary>
            /// Built once on first use and shared by every Syncer; its single entry is synced at
            /// once.
            /// </summary>
            private static readonly Lazy<Dictionary<string, bool>> defaultSyncProperties = new Lazy<Dictionary<string, bool>>(() =>
            {
                var props = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.CreatedDateTime), false);
                return props;
            });

            /// <summary>
            /// Five entries are synced at once after creation and four on a background thread.
            /// </summary>
            private static readonly Lazy<Dictionary<string, bool>> m365GroupSyncProperties = new Lazy<Dictionary<string, bool>>(() =>
            {
                var props = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.Mail), false);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.ProxyAddresses), false);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.Description), false);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.RenewedDateTime), false);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.CreatedDateTime), false);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.HideFromAddressLists), true);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.HideFromOutlookClients), true);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.AllowExternalSenders), true);
                props.Add(AzureADExtensions.ExtractPropertyName<Group>(g => g.AutoSubscribeNewMembers), true);
                return props;
            });
        }
    }
}
