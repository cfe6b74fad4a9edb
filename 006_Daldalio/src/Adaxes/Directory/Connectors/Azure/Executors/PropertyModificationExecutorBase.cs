/*
 * Applies a batch of property modifications to one Azure AD object. Execute routes users, room
 * mailboxes and equipment mailboxes to the user pipeline and groups to the group pipeline; every
 * other type goes to ExecuteOnBackendObject. The pipeline splits, normalizes and validates the
 * modifications and sends the main and external Graph updates through the ops object. It then
 * applies special properties, writes on-premises-routed changes to the synced source, and finally
 * calls OnAfterUpdate. Static helpers shared with the nested classes save to the backend store,
 * run Exchange Online commands and poll for new objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Mail;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using Daldalio.Adaxes.Adsi.PowerShell;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Azure.Core;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.Models;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Http.HttpClientLibrary.Middleware.Options;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Executors
{
    internal abstract partial class PropertyModificationExecutorBase
    {
        /// <summary>
        /// Execute creates this on first use. A value that is already set is used as is, and the
        /// path, connector and context passed to Execute are then not used for it.
        /// </summary>
        public AzureADOperationData Data { get; set; }

        public virtual void Execute(
            AdsPath objectPath, IReadOnlyCollection<PropertyModification> modifications,
            AzureADDirectoryConnector connector, DirectoryConnectorOperationContext context)
        {
            if (Data == null)
            {
                Data = new AzureADOperationData(objectPath, connector, context);
            }

            var objectType = GetObjectType();

            // Room and equipment mailboxes are handled with the user pipeline and user operations.
            if (objectType.Equals("user", StringComparison.OrdinalIgnoreCase) ||
                objectType.Equals("adm-RoomMailbox", StringComparison.OrdinalIgnoreCase) ||
                objectType.Equals("adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase))
            {
                var userMods = new UserPropertyModifications(modifications, Data);
                Execute(userMods, CreateUserOps());
            }
            else if (objectType.Equals("group", StringComparison.OrdinalIgnoreCase))
            {
                var groupMods = new GroupPropertyModifications(modifications, Data);
                Execute(groupMods, CreateGroupOps());
            }
            else
            {
                ExecuteOnBackendObject(modifications);
            }
        }

        protected void SaveModificationsOnBackend(IEnumerable<PropertyModification> modifications)
        {
            SaveModificationsOnBackend(new AzureADObjectBackendStore(Data.Domain), Data.ObjectPath, modifications);
        }

        /// <summary>
        /// Does nothing for an empty sequence. Otherwise it appends a whenChanged update set to UTC
        /// now and saves everything in one call.
        /// </summary>
        protected internal static void SaveModificationsOnBackend(
            AzureADObjectBackendStore store, AdsPath objectPath, IEnumerable<PropertyModification> modifications)
        {
            var allMods = new List<PropertyModification>(modifications);
            if (allMods.Count == 0)
            {
                return;
            }

            allMods.Add(new PropertyModification(
                "whenChanged", ADSTYPEENUM.ADSTYPE_UTC_TIME, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, DateTime.UtcNow));
            store.SaveProperties(objectPath, allMods.ToArray());
        }

        protected abstract string GetObjectType();

        protected abstract IExecutorOps<User> CreateUserOps();

        protected abstract IExecutorOps<Group> CreateGroupOps();

        protected abstract void ExecuteOnBackendObject(IReadOnlyCollection<PropertyModification> modifications);

        /// <summary>
        /// Creates an executor for each command and disposes it afterwards. A failure becomes a COM
        /// exception unless skipExceptionConvert is set, in which case the original exception is
        /// kept for type checks.
        /// </summary>
        protected static void ExecuteCommand(AzureADOperationData data, IPowerShellCommand command, bool skipExceptionConvert = false)
        {
            using (IPowerShellCommandExecutor executor = ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(data.Domain, false))
            {
                try
                {
                    executor.Execute(command);
                }
                catch (Exception exc)
                {
                    if (skipExceptionConvert)
                    {
                        throw;
                    }

                    throw AzureADExceptionHelper.ToComException(exc);
                }
            }
        }

        /// <summary>
        /// Sleeps before every attempt, including the first, and stops on success or on any error
        /// other than not-found. With the defaults that is at most 20 attempts 1 second apart, and
        /// it returns normally even if the object never appears.
        /// </summary>
        protected static void WaitObjectAvailableInAzure(Action checkAction, int attempts = 20, int delayMs = 1000)
        {
            for (int i = 0; i < attempts; i++)
            {
                System.Threading.Thread.Sleep(delayMs);
                try
                {
                    checkAction();
                }
                catch (Exception exc)
                {
                    if (!AzureADExceptionHelper.IsResourceNotFoundException(exc))
                    {
                        break;
                    }

                    continue;
                }

                break;
            }
        }

        /// <summary>
        /// Only "member" failures escape unwrapped; every other property's failure is wrapped with
        /// its name.
        /// </summary>
        private static bool NeedToWrapUpdatePropertyException(PropertyModification mod)
        {
            return !mod.PropertyName.Equals("member", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Graph reference bodies take the full directoryObjects request URL of the target object
        /// as their OData id.
        /// </summary>
        private static string ToOdataId(AzureADOperationData data, string objectId)
        {
            return data.Client.DirectoryObjects[objectId].ToGetRequestInformation().URI.ToString();
        }

        private void Execute<T>(PropertyModifications modifications, IExecutorOps<T> ops)
            where T : DirectoryObject, new()
        {
            // Split fills the route lists that Normalize and Validate read, so these three calls
            // must stay in this order.
            modifications.Split(ops.ExchangeOnline).Normalize().Validate(ops.IsPropertyReadOnly);

            List<string> allUpdatedProps = new List<string>();
            try
            {
                List<string> updatedProps = UpdateProperties(modifications.PropertyMods, modifications.ExternalPropertyMods, ops);
                if (!updatedProps.IsNullOrEmpty())
                {
                    allUpdatedProps.AddRange(updatedProps);
                }

                // Special and on-premises updates run only after the Graph updates succeeded.
                if (!modifications.SpecialPropertyMods.IsNullOrEmpty())
                {
                    ops.UpdateSpecialProperties(modifications.SpecialPropertyMods);
                }

                if (!modifications.OnPremisesMods.IsNullOrEmpty())
                {
                    UpdateOnPremProperties(modifications.OnPremisesMods);
                }
            }
            finally
            {
                // Runs even after a failure. It gets the properties of a completed
                // UpdateProperties call, or an empty list if that call threw.
                ops.OnAfterUpdate(allUpdatedProps);
            }
        }

        /// <summary>
        /// Sends the main modifications first, then each external list as its own request. Each
        /// list gets a fresh Graph object, the binder applies every modification and collects the
        /// Azure property names, and lists that set nothing are skipped. Returns null when nothing
        /// was sent.
        /// </summary>
        private static List<string> UpdateProperties<T>(
            List<PropertyModification> propertyMods, List<PropertyModification>[] externalPropertyMods, IExecutorOps<T> ops)
            where T : DirectoryObject
        {
            var tasks = new List<(List<PropertyModification>, Action<T, IList<string>>)>
            {
                (propertyMods, ops.Update)
            };
            if (!externalPropertyMods.IsNullOrEmpty())
            {
                foreach (List<PropertyModification> mods in externalPropertyMods)
                {
                    tasks.Add((mods, ops.UpdateExternalSources));
                }
            }

            List<string> properties = null;
            foreach ((List<PropertyModification> mods, Action<T, IList<string>> applyMethod) in tasks)
            {
                if (mods.IsNullOrEmpty())
                {
                    continue;
                }

                T graphObj = ops.CreateGraphObject(mods);
                List<string> azureProperties = null;
                foreach (PropertyModification mod in mods)
                {
                    IList<string> modAzureProperties = ops.PropertyBinder.ApplyModification(graphObj, mod);
                    if (!modAzureProperties.IsNullOrEmpty())
                    {
                        if (azureProperties == null)
                        {
                            azureProperties = new List<string>();
                        }

                        azureProperties.AddRange(modAzureProperties);
                    }
                }

                if (azureProperties.IsNullOrEmpty())
                {
                    continue;
                }

                // applyMethod may extend azureProperties, and the extended list is what gets
                // reported.
                applyMethod(graphObj, azureProperties);

                if (!azureProperties.IsNullOrEmpty())
                {
                    if (properties == null)
                    {
                        properties = new List<string>();
                    }

                    properties.AddRange(azureProperties);
                }
            }

            return properties;
        }

        private void UpdateOnPremProperties(List<PropertyModification> mods)
        {
            var store = new AzureADObjectBackendStore(Data.Domain);
            // The store's DN converter lets the modifier compare DN values in their internal form.
            var syncModifier = new OnPremisesSyncSourceModifier(Data, store.DNConvert);
            syncModifier.Modify(mods);

            // The source is written first, so the store changes only if Modify returned without
            // throwing.
            SaveModificationsOnBackend(store, Data.ObjectPath, mods);
        }
    }
}
