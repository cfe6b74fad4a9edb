/*
 * Applies property modifications to an existing Azure AD user or group by building a Graph object,
 * patching it through the Graph client and then writing the result to the backend store. The base
 * executor picks the user or group operations; each one's CreateGraphObject preloads any values
 * that must be known before the update, and Update sends the change. Users can preload from the
 * backend store or from Azure, and groups only from the store. For Microsoft 365 groups, a mail
 * change is pulled out of the Graph patch and applied with PowerShell commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Microsoft.Graph.Beta.Models;

using static Daldalio.Adaxes.Adsi.Utils.AdsiHelper;
using static Daldalio.Adaxes.Utils.CollectionExtensions;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    internal class ModifyAzureADObjectExecutor : PropertyModificationExecutorBase
    {
        /// <summary>
        /// Object type comes from the stored object's class, and is null when Data is null.
        /// </summary>
        protected override string GetObjectType()
        {
            // There is no WinNT data to query object type from;
            // use the saved value
            return Data?.Object.Class;
        }

        protected override IExecutorOps<User> CreateUserOps()
        {
            return new UserOps(Data);
        }

        protected override IExecutorOps<Group> CreateGroupOps()
        {
            return new GroupOps(Data);
        }

        protected override void ExecuteOnBackendObject(IReadOnlyCollection<PropertyModification> modifications)
        {
            SaveModificationsOnBackend(modifications);
        }

        private class UserOps : UserExecutorOps
        {
            public UserOps(AzureADOperationData data)
                : base(data)
            {
            }

            /// <summary>
            /// Splits the preload list into two groups. Password policies are read from Azure and
            /// every other property is read from the backend store. Example: if the list holds
            /// PasswordPolicies and one other property, Azure gets a select of PasswordPolicies
            /// only, and the store gets the other property.
            /// </summary>
            public override User CreateGraphObject(IReadOnlyList<PropertyModification> mods)
            {
                // Load p.w. policy if it's being modified
                List<string> unloadedProps = PropertyBinder.GetPropertiesToLoadBeforeUpdate(mods);
                // When nothing needs preloading, an empty User is returned and no store or Graph
                // read happens.
                if (unloadedProps.IsNullOrEmpty())
                    return new User();

                List<string> dbProps = null;
                List<PropertyToLoadFromAzure<User>> propertiesToLoadAzure = null;
                foreach (var propertyName in unloadedProps)
                {
                    // A non-null loader means the property can only be read from Azure, so it
                    // skips the store list.
                    var loader = PropertyToLoadFromAzure<User>.GetForUser(propertyName);
                    if (loader != null)
                    {
                        if (propertiesToLoadAzure == null)
                            propertiesToLoadAzure = new List<PropertyToLoadFromAzure<User>>();
                        propertiesToLoadAzure.Add(loader);
                        continue;
                    }

                    if (dbProps == null)
                        dbProps = new List<string>();
                    dbProps.Add(propertyName);
                }

                // Load properties from DB
                User obj = null;
                if (!dbProps.IsNullOrEmpty())
                {
                    var store = new AzureADObjectBackendStore(Data.Domain);
                    var users = store.GetAzureUsers(new[] { Data.ObjectId }, dbProps);
                    // A store miss is not an error; the update goes ahead on an empty User.
                    if (users.IsNullOrEmpty())
                    {
                        obj = new User();
                    }
                    else
                    {
                        obj = users.ElementAt(0);
                    }
                }

                // obj is still null here when no store properties were requested.
                if (obj == null)
                    obj = new User();

                // Load properties from Azure
                if (!propertiesToLoadAzure.IsNullOrEmpty())
                {
                    // One blocking GET selects only the loader property names, so only those
                    // values are fetched.
                    var fullUser = Data.Client.Users[Data.ObjectId]
                        .GetAsync(config =>
                        {
                            config.QueryParameters.Select = propertiesToLoadAzure.Select(p => p.Name).ToArray();
                        })
                        .ToComException()
                        .ExecuteSync();

                    // The Azure and store property sets never overlap, so copying cannot overwrite
                    // a store value.
                    foreach (PropertyToLoadFromAzure<User> property in propertiesToLoadAzure)
                    {
                        property.Copy(fullUser, obj);
                    }
                }

                // Id is cleared on the built object and is set again by Update after the patch.
                obj.Id = null;

                return obj;
            }

            public override void Update(User obj, IList<string> azureProperties)
            {
                // The patch is synchronous, so the backend save below runs only after Azure has
                // accepted the change.
                Data.Client.Users[Data.ObjectId]
                    .PatchAsync(obj)
                    .HandleUpdateObjectException(obj, azureProperties, PropertyBinder)
                    .ExecuteSync();

                // The Id is restored so the backend save can match the object.
                obj.Id = Data.ObjectId;

                SaveUserToBackend(obj, azureProperties, false);
            }

            public override void UpdateExternalSources(User obj, IList<string> azureProperties)
            {
                // Updating external sources uses the same patch-and-save path as Update.
                Update(obj, azureProperties);
            }

            public override bool IsPropertyReadOnly(AttributeType property)
            {
                return AzureADUtils.IsPropertyReadOnlyOnUpdate(property);
            }
        }

        private class GroupOps : GroupExecutorOps
        {
            public GroupOps(AzureADOperationData data)
                : base(data)
            {
            }

            public override Group CreateGraphObject(IReadOnlyList<PropertyModification> mods)
            {
                string objectId = Data.ObjectId;

                // Groups have no Azure-only loaders, so every preload property is read from the
                // backend store.
                List<string> unloadedProps = GroupPropertyBinder.Instance.GetPropertiesToLoadBeforeUpdate(mods);
                if (unloadedProps.IsNullOrEmpty())
                    return new Group();

                // Load from DB
                var store = new AzureADObjectBackendStore(Data.Domain);
                var groups = store.GetAzureGroups(new[] { objectId }, unloadedProps);
                if (groups.IsNullOrEmpty())
                    return new Group();

                Group grp = groups.ElementAt(0);
                grp.Id = null;

                return grp;
            }

            public override void Update(Group obj, IList<string> azureProperties)
            {
                // Exchange groups are updated only through UpdateInExchange and get no Graph
                // patch.
                if (ExchangeGroup)
                {
                    UpdateInExchange(obj, azureProperties, false);
                }
                else
                {
                    Group objToUpdate = null;
                    // The mail split applies only to Microsoft 365 groups with a non-null Mail;
                    // other groups send obj unchanged.
                    if (GroupType == AzureADGroupType.Microsoft365 && obj.Mail != null)
                    {
                        // Mail address must be the primary one and must be updated with a PowerShell command.
                        // Let's strip Mail from the obj if present
                        string mailPropName = AzureADExtensions.ExtractPropertyName<Group>(g => g.Mail);
                        // The PowerShell update runs only when mail is among the modified Azure
                        // properties, not merely because Mail is set.
                        if (azureProperties.IndexOf(mailPropName) >= 0)
                            UpdateM365GroupEmail(obj.Mail);

                        // With ReturnOnlyChangedValues set, Enumerate yields only the changed
                        // values, so the copy carries just the changes minus mail.
                        obj.BackingStore.ReturnOnlyChangedValues = true;
                        foreach (KeyValuePair<string, object> item in obj.BackingStore.Enumerate())
                        {
                            if (item.Key.Equals(mailPropName, StringComparison.OrdinalIgnoreCase))
                                continue;
                            if (objToUpdate == null)
                                objToUpdate = new Group();
                            objToUpdate.BackingStore.Set(item.Key, item.Value);
                        }
                    }
                    else
                    {
                        objToUpdate = obj;
                    }

                    // If mail was the only change, objToUpdate stays null and the Graph patch is
                    // skipped.
                    if (objToUpdate != null)
                    {
                        Data.Client.Groups[Data.ObjectId]
                            .PatchAsync(objToUpdate)
                            .HandleUpdateObjectException(obj, azureProperties, PropertyBinder)
                            .ExecuteSync();
                    }
                }

                // The Id is restored on every branch before the backend save.
                obj.Id = Data.ObjectId;

                SaveGroupToBackend(obj, azureProperties, false);
            }

            public override void UpdateExternalSources(Group obj, IList<string> azureProperties)
            {
                Update(obj, azureProperties);
            }

            public override bool IsPropertyReadOnly(AttributeType property)
            {
                return AzureADUtils.IsPropertyReadOnlyOnUpdate(property);
            }

            /// <summary>
            /// Order matters here: the old address is read first, then the new primary is set, then
            /// the old one is removed.
            /// </summary>
            private void UpdateM365GroupEmail(string mail)
            {
                // Retrieve current mail from DB;
                // we can't use the passed Group object because it is already modified
                // with desired new values.
                string oldPrimaryMail = null;
                string currentMail = AdsiHelper.GetAttributeValue<string>(Data.Object, "mail", null, false);
                // The old address is kept for removal unless it is missing or IsMoeraAddress
                // returns true for it.
                if (currentMail != null && !IsMoeraAddress(currentMail))
                    oldPrimaryMail = currentMail;

                // Set new mail; the previous mail will remain in EmailAddresses collection
                var cmdSetPrimaryMail = new Adsi.Exchange.PowerShellApi.Commands.SetUnifiedGroupCommand();
                cmdSetPrimaryMail.Identity = Data.ObjectId;
                cmdSetPrimaryMail.PropertySet.PrimarySmtpAddress = mail;
                ExecuteCommand(Data, cmdSetPrimaryMail, false);

                // Remove the current mail from EmailAddresses collection
                if (oldPrimaryMail != null)
                {
                    var cmdRemoveOldPrimaryMail = new Adsi.Exchange.PowerShellApi.Commands.SetUnifiedGroupCommand
                    {
                        Identity = Data.ObjectId,
                        PropertySet =
                        {
                            EmailAddressesRemove = new[] { oldPrimaryMail }
                        }
                    };
                    ExecuteCommand(Data, cmdRemoveOldPrimaryMail, false);
                }
            }
        }

        /// <summary>
        /// Pairs a Graph property name, used in the select, with a copier that moves its value
        /// between two objects.
        /// </summary>
        private abstract class PropertyToLoadFromAzure<T>
        {
            public abstract string Name { get; }
            public abstract void Copy(T src, T dest);

            public static PropertyToLoadFromAzure<User> GetForUser(string propertyName)
            {
                // Only the password policies property has a loader, matched case-insensitively;
                // any other name returns null and goes to the store.
                if (propertyName.Equals(PropertyToLoadFromAzurePasswordPolicy.AzurePropertyName, StringComparison.OrdinalIgnoreCase))
                    return new PropertyToLoadFromAzurePasswordPolicy();
                return null;
            }
        }

        private class PropertyToLoadFromAzurePasswordPolicy : PropertyToLoadFromAzure<User>
        {
            /// <summary>
            /// The name is taken from the PasswordPolicies member, so it follows the Graph model's
            /// serialized name.
            /// </summary>
            public static readonly string AzurePropertyName = AzureADExtensions.ExtractPropertyName<User>(u => u.PasswordPolicies);

            public override string Name { get { return AzurePropertyName; } }

            public override void Copy(User src, User dest)
            {
                dest.PasswordPolicies = src.PasswordPolicies;
            }
        }
    }
}
