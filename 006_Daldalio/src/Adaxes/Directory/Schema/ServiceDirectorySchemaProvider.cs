/*
 * Holds one process-wide service directory schema and exposes it through remotable instances. The
 * schema is built from the backend on-premise schema, the schemas of managed forests and Azure AD
 * domains, and the Azure AD schema. All state is static: Startup builds an initial schema without
 * managed forests and sets the initialized flag. InitManagedForestSchemas then rebuilds it with
 * forests and subscribes to managed-domain status changes, and Shutdown unsubscribes and clears
 * it. Later rebuilds run synchronously or on the thread pool, and an update sequence number lets
 * only the most recently requested rebuild replace the schema.
 */
namespace Daldalio.Adaxes.Directory.Schema
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using Interop.Adsi.PersistentObjects;
    using Remoting;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Directory.Configuration;
    using Daldalio.Adaxes.Directory.Connectors;
    using Daldalio.Adaxes.Directory.Connectors.Azure;
    using Daldalio.Adaxes.Resources;

    public sealed class ServiceDirectorySchemaProvider : Daldalio.Remoting.MarshalByRefObjectBase, IServiceDirectorySchemaProvider
    {
        /// <summary>
        /// isInitialized holds this value once Startup has succeeded and 0 otherwise; it is read
        /// and written through Interlocked.
        /// </summary>
        private const int isInitializedCode = 1;
        private static readonly object objectLock = new object();
        private static IServiceDirectorySchema schema;
        /// <summary>
        /// Incremented for every requested rebuild. A rebuild publishes its result only while its
        /// own number is still the latest.
        /// </summary>
        private static int updateSequenceNumber;
        private static int isInitialized;


        /// <summary>
        /// Returning null gives the remoted object an infinite lease, so it is not collected while
        /// clients hold a proxy.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }


        /// <summary>
        /// Both of these properties read through Schema, so they throw InvalidOperationException
        /// until Startup has completed.
        /// </summary>
        public int ModifyTimestampHash
        {
            get { return Schema.ModifyTimestampHash; }
        }

        public string ContextId
        {
            get { return Schema.ContextId; }
        }


        public IServiceDirectorySchema GetSchema()
        {
            return Schema;
        }

        public IDirectorySchema GetBackendSchema()
        {
            return ServerInfoFactory.GetBackendServerInfo().DirectorySchema;
        }


        public static IServiceDirectorySchema Schema
        {
            get
            {
                ThrowIfNotInitialized();
                return schema;
            }
        }


        /// <summary>
        /// Gets a value indicating whether the provider is initialized.
        /// </summary>
        private static bool IsInitialized
        {
            // Adding zero serves as an atomic read of the flag.
            get { return Interlocked.Add(ref isInitialized, 0) == isInitializedCode; }
        }


        internal static void QueueSchemaUpdate()
        {
            ThrowIfNotInitialized();
            // The incremented number travels as the work item's state. If another update is
            // requested before this one runs, this one becomes stale and returns without
            // rebuilding.
            ThreadPool.QueueUserWorkItem(UpdateSchema, Interlocked.Increment(ref updateSequenceNumber));
        }

        internal static void Startup()
        {
            if (IsInitialized)
            {
                throw new InvalidOperationException(ConfigurationStrings.ErrorObjectIsAlreadyInitialized);
            }

            try
            {
                schema = AcquireServiceSchemaInstance(false);
            }
            catch (Exception exception)
            {
                // Any failure while building is wrapped here, and the flag stays at 0, so
                // IsInitialized still reports false.
                throw new InitializationException(exception);
            }

            Interlocked.Exchange(ref isInitialized, isInitializedCode);
        }

        internal static void InitManagedForestSchemas()
        {
            ThrowIfNotInitialized();

            try
            {
                lock (objectLock)
                {
                    schema = AcquireServiceSchemaInstance(true);
                }
            }
            catch (Exception exception)
            {
                throw new InitializationException(exception);
            }

            // The handler is attached only after the forest-aware schema is in place, so earlier
            // status changes trigger no rebuild here.
            ManagedDomainServices.StatusChanged += OnStatusChanged;
        }

        internal static void Shutdown()
        {
            if (!IsInitialized)
            {
                return;
            }

            ManagedDomainServices.StatusChanged -= OnStatusChanged;

            schema = null;
            Interlocked.Exchange(ref isInitialized, 0);
        }


        private static void OnStatusChanged(object sender, ManagedDomainStatusEventArgs args)
        {
            // An Azure AD domain going from waiting-for-init to inactive is rebuilt like a domain
            // that starts operating, and that rebuild runs synchronously on the event's thread. A
            // domain that stops operating only queues a background rebuild. Any other transition
            // leaves the schema as it is.
            bool reRegisterAzureAD =
                args.ManagedDomain.DirectoryType == DirectoryType.AzureAD
                && args.OldStatus.IsWaitingForInit
                && args.NewStatus.IsInactive;

            if (args.NewStatus.IsOperating || reRegisterAzureAD)
            {
                SyncSchemaUpdate();
            }
            else if (args.OldStatus.IsOperating)
            {
                QueueSchemaUpdate();
            }
        }


        private static void ThrowIfNotInitialized()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException(Strings.ErrorObjectIsNotInitialized);
            }
        }


        private static IServiceDirectorySchema AcquireServiceSchemaInstance(bool includeForests)
        {
            IDirectorySchema backendSchema =
                DirectoryConnectorProvider.Instance
                                          .GetConnector(DirectoryType.OnPremise)
                                          .GetServerInfo(Backend.BackendInfo.Instance.Server)
                                          .DirectorySchema;

            IList<ForestDirectorySchemaInfo> otherSchemas;

            // Without forests, the extra schema list is empty; this is the form Startup uses.
            if (includeForests)
            {
                IList<ManagedForest> onPremiseForests = ManagedDomainServices.GetManagedForests(DirectoryType.OnPremise);
                IList<ManagedDomain> azureDomains = ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD);

                otherSchemas = new List<ForestDirectorySchemaInfo>(onPremiseForests.Count + azureDomains.Count);
                foreach (ManagedForest forest in onPremiseForests)
                {
                    IDirectorySchema forestSchema =
                        DirectoryConnectorProvider.Instance
                            .GetConnector(forest.Name)
                            .GetDirectorySchema(forest.Name);

                    // A forest whose connector returns no schema is skipped instead of failing the
                    // whole build.
                    if (forestSchema == null)
                    {
                        continue;
                    }

                    var forestDirectorySchemaInfo =
                        new ForestDirectorySchemaInfo(forestSchema, forest.Name, forest.DirectoryType);

                    otherSchemas.Add(forestDirectorySchemaInfo);
                }

                foreach (ManagedDomain azureDomain in azureDomains)
                {
                    // An Azure AD domain is included when it is operating, or when it is inactive
                    // but still has a forest name. Its schema is fetched by forest name through
                    // the connector for the domain name.
                    if (!azureDomain.Status.IsOperating
                        && (!azureDomain.Status.IsInactive || string.IsNullOrEmpty(azureDomain.ForestName)))
                    {
                        continue;
                    }

                    IDirectorySchema forestSchema =
                        DirectoryConnectorProvider.Instance
                            .GetConnector(azureDomain.Name)
                            .GetDirectorySchema(azureDomain.ForestName);

                    if (forestSchema == null)
                    {
                        continue;
                    }

                    var forestDirectorySchemaInfo =
                        new ForestDirectorySchemaInfo(forestSchema, azureDomain.ForestName, azureDomain.DirectoryType);

                    otherSchemas.Add(forestDirectorySchemaInfo);
                }
            }
            else
            {
                otherSchemas = Array.Empty<ForestDirectorySchemaInfo>();
            }

            var builder = new ServiceDirectorySchemaBuilder(
                ServiceContext.Instance,
                backendSchema,
                otherSchemas,
                AzureADDirectorySchema.Instance);
            // The builder must return a ServiceDirectorySchema, or this cast throws.
            var result = (ServiceDirectorySchema)builder.Build();

            // All builder warnings are joined with line breaks into one log entry; an empty
            // warning list logs nothing.
            if (builder.Warnings.Count > 0)
            {
                StringBuilder message = new StringBuilder();
                for (int i = 0; i < builder.Warnings.Count; i++)
                {
                    if (i != 0)
                    {
                        message.AppendLine();
                    }

                    message.Append(builder.Warnings[i]);
                }

                Logger.Log(1119,
                           new Utils.SystemLog.LogMessageOptions { AdditionalInfo = message });
            }

            return result;
        }


        internal static void SyncSchemaUpdate()
        {
            UpdateSchema(Interlocked.Increment(ref updateSequenceNumber));
        }

        private static void UpdateSchema(object state)
        {
            var currentCounter = (int)state;
            // This check runs before the costly build. If a later update was requested, that
            // update does the work instead.
            int newVersion = Interlocked.Add(ref updateSequenceNumber, 0);

            if (currentCounter != newVersion) // another update is required
            {
                return;
            }

            IServiceDirectorySchema newSchema;
            try
            {
                newSchema = AcquireServiceSchemaInstance(true);
            }
            catch (Exception exception)
            {
                // A failed build is logged, and the previous schema stays in place.
                Logger.Log(1012, new Utils.SystemLog.LogMessageOptions { Exception = exception });
                return;
            }

            lock (objectLock)
            {
                // Checked again under the lock because a newer request may have arrived during the
                // build. Example: update 5 passes its first check, then update 6 is requested and
                // passes too. Whichever of them reaches the lock, 5 finds the counter at 6 and
                // drops its result, so only 6 publishes.
                newVersion = Interlocked.Add(ref updateSequenceNumber, 0);
                if (currentCounter != newVersion) // another update is required
                {
                    return;
                }

                schema = newSchema;
            }
        }
    }
}
