using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Beta;
using Microsoft.Graph.Beta.DirectoryNamespace.DeletedItems.Item;
using Microsoft.Graph.Beta.Groups.Item;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Models.ODataErrors;
using Microsoft.Graph.Beta.Users.Item;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Extensions;
using Daldalio.Adaxes.Directory.Connectors.Azure.Models;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Logging;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.Tracing;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi.Commands;
using UserDeltaGetResponse = Microsoft.Graph.Beta.Users.Delta.DeltaGetResponse;
using GroupDeltaGetResponse = Microsoft.Graph.Beta.Groups.Delta.DeltaGetResponse;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing
{
    /// <summary>
    /// Syncronizes all Azure objects using <see cref="BackendStore"/>.
    /// </summary>
    internal class AzureADDeltaSyncTask : AzureADSyncTaskBase
    {
        /// <summary>
        /// The task name used in logging and tracing.
        /// </summary>
        private const string taskName = "Entra ID Domain Delta Sync";

        /// <summary>
        /// Initializes instance of this class.
        /// </summary>
        public AzureADDeltaSyncTask(AzureADManagedDomain managedDomain)
            : this(managedDomain, GraphServiceClientProvider.Instance)
        {
        }

        /// <summary>
        /// Initializes instance of this class.
        /// </summary>
        public AzureADDeltaSyncTask(AzureADManagedDomain managedDomain, IGraphServiceClientProvider graphClientProvider)
            : base(managedDomain, graphClientProvider)
        {
        }

        /// <inheritdoc/>
        protected async override Task ExecuteAsync(CancellationToken token)
        {
            var operationInfo = new SyncAzureADObjectsOperationInfo(Domain);
            var traceRecord = default(TraceRecord);
            if (IsTraceEnabled)
            {
                traceRecord = new TraceRecord(operationInfo);
            }

            try
            {
                operationInfo.Stopwatch.Start();

                try
                {
                    var saveUserContext = new SaveAzureADUserContext(Domain, SelectUserExpression, initialSync: false, skipNotExistentObjects: false, token);
                    var saveGroupContext = new SaveAzureADObjectContext(SelectGroupExpression, initialSync: false, skipNotExistentObjects: false, token);

                    IDirectoryObjectSynchronizer[] synchronizers = new IDirectoryObjectSynchronizer[]
                    {
                        new DirectoryUserSynchronizer(saveUserContext, BackendStore, GraphClient, SchemaUpdates),
                        new DirectoryGroupSynchronizer(saveGroupContext, BackendStore, GraphClient, SchemaUpdates),
                    };
                    operationInfo.Synchronizers.AddRange(synchronizers);

                    BackendStore.EnsureWellKnownObjectCreated();

                    int currentSchemaVersion = SchemaUpdates.SchemaVersion;
                    int lastSyncSchemaVersion = BackendStore.GetLastSyncSchemaVersion();
                    if (lastSyncSchemaVersion != currentSchemaVersion)
                    {
                        // Runs before any sync so properties added in a newer schema are marked
                        // pending for sync before objects are fetched.
                        HandleSyncSchemaVersionChange(synchronizers, lastSyncSchemaVersion, currentSchemaVersion);
                    }

                    Version lastSyncOwnerVersion = BackendStore.GetLastSyncOwnerVersion();
                    Version currentSyncOwnerVersion = AdaxesEnvironment.Version;
                    // A null stored version means no run has recorded a product version yet, which
                    // is handled as a change from schema 0.
                    if (lastSyncOwnerVersion == null || !currentSyncOwnerVersion.Equals(lastSyncOwnerVersion))
                    {
                        HandleOwnerVersionChange(synchronizers, lastSyncOwnerVersion, currentSyncOwnerVersion);
                    }

                    foreach (IDirectoryObjectSynchronizer synchronizer in synchronizers)
                    {
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        // Cancellation stops between synchronizers only; a running SyncObjects
                        // observes the token through its context. The sync timestamp below is
                        // still saved after an early break.
                        await synchronizer.SyncObjects();
                    }

                    // Save last sync time.
                    BackendStore.SaveLastSyncTimestamp(DateTime.Now.ToFileTime());

                    // The update timestamp moves only when a synchronizer saved or changed
                    // something, while the sync timestamp above moves on every completed run.
                    if (synchronizers.Any(synchronizer => synchronizer.Result.HasModification))
                    {
                        BackendStore.SaveLastSyncUpdateTimestamp(DateTime.Now.ToFileTime());
                    }

                    foreach (IDirectoryObjectSynchronizer synchronizer in synchronizers)
                    {
                        // Delta links are stored only after every synchronizer finished, so a
                        // failure in either keeps both previous links.
                        BackendStore.SaveDeltaRequestUrl(synchronizer.ADResource, synchronizer.Result.NextRequestUrl);
                    }

                    // Runs after both users and groups are saved, so conflicts are checked across
                    // all objects created in this run.
                    BackendStore.EnsureNewlyCreatedObjectsHasNoConflicts();
                }
                finally
                {
                    operationInfo.Stopwatch.Stop();
                }

                traceRecord?.SetSuccessResult();
                // Logs only if some synchronizer collected failures; a run with none writes
                // nothing here.
                operationInfo.LogOperation();
            }
            catch (OperationCanceledException)
            {
                traceRecord?.SetCancelledResult();
                // Cancellation is traced and rethrown; other failures are logged and traced but
                // not rethrown, so the task completes normally.
                throw;
            }
            catch (Exception exception)
            {
                Logger.Log(Utils.SystemLog.LogMessagesService.ErrorUpdateAzureADObjectCache, Domain.Name, taskName, new Utils.SystemLog.LogMessageOptions { Exception = exception });
                traceRecord?.SetResult(exception, messageOnly: false);
            }
            finally
            {
                if (traceRecord != null)
                {
                    AzureADTracerFactory.GetInstance().WriteRecord(traceRecord);
                }
            }
        }

        /// <summary>
        /// Reacts when sync schema version changed by synchronizing properties added in new version,
        /// and unsynchornized properties removed in new version.
        /// </summary>
        /// <param name="synchronizers">Target directory object synchronizers.</param>
        /// <param name="prevSchemaVersion">Previoius schema version.</param>
        /// <param name="currentSchemaVersion">Current schema version.</param>
        private void HandleSyncSchemaVersionChange(IDirectoryObjectSynchronizer[] synchronizers, int prevSchemaVersion, int currentSchemaVersion)
        {
            // Only upgrades mark properties; on a downgrade only the stored schema version is
            // rewritten.
            if (prevSchemaVersion < currentSchemaVersion)
            {
                foreach (IDirectoryObjectSynchronizer synchronizer in synchronizers)
                {
                    synchronizer.MarkUnsupportedPropertiesAsPendingForSync(prevSchemaVersion, currentSchemaVersion);
                }
            }

            BackendStore.SaveLastSyncSchemaVersion(currentSchemaVersion);
        }

        /// <summary>
        /// Reacts when adaxes version changed by synchronizing properties added in new adaxes version,
        /// and unsynchronizing properties removed in new adaxes version by force.
        /// </summary>
        /// <param name="synchronizers">Target directory object synchronizers.</param>
        /// <param name="lastSyncOwnerVersion">The last sync owner verison when new was not null,
        /// where it will be null, when adaxes has not synced yet.</param>
        /// <param name="currentSyncOwnerVersion">Current owner version to sync.</param>
        private void HandleOwnerVersionChange(IDirectoryObjectSynchronizer[] synchronizers, Version? lastSyncOwnerVersion, Version currentSyncOwnerVersion)
        {
            int prevSchemaVersion;
            int currentSchemaVersion;
            if (lastSyncOwnerVersion == null)
            {
                prevSchemaVersion = 0;
                // With no previous version the range starts at 0, so every change of mapped schema
                // version resets the delta links below and forces a full sync.
                currentSchemaVersion = SchemaUpdates.ToSupportedSchemaVersions(currentSyncOwnerVersion)[0];
            }
            else
            {
                int[] versions = SchemaUpdates.ToSupportedSchemaVersions(lastSyncOwnerVersion, currentSyncOwnerVersion);
                prevSchemaVersion = versions[0];
                currentSchemaVersion = versions[1];
            }

            if (prevSchemaVersion != currentSchemaVersion)
            {
                foreach (IDirectoryObjectSynchronizer synchronizer in synchronizers)
                {
                    // Reset delta link to resynchro objects and mark properties
                    BackendStore.SaveDeltaRequestUrl(synchronizer.ADResource, null);

                    // The call reverses marks for the range prevSchemaVersion to
                    // currentSchemaVersion.
                    if (prevSchemaVersion > currentSchemaVersion)
                    {
                        // Reverts the pending for sync those properties that are not supported yet after the up-time.
                        synchronizer.UnmarkUnsupportedPropertiesAsPendingForSync(prevSchemaVersion, currentSchemaVersion);
                    }
                }
            }

            BackendStore.SaveLastSyncOwnerVersion(currentSyncOwnerVersion);
        }

        public static readonly Expression<Func<User, object>> SelectUserExpression = user => new
        {
            user.AccountEnabled,
            user.AgeGroup,
            user.BusinessPhones,
            user.City,
            user.CompanyName,
            user.ConsentProvidedForMinor,
            user.Country,
            user.CreatedDateTime,
            user.CreationType,
            user.Department,
            user.DisplayName,
            user.EmployeeHireDate,
            user.EmployeeLeaveDateTime,
            user.EmployeeId,
            user.EmployeeOrgData,
            user.EmployeeType,
            user.FaxNumber,
            user.GivenName,
            user.Id,
            user.JobTitle,
            user.LastPasswordChangeDateTime,
            user.SignInSessionsValidFromDateTime,
            user.Mail,
            user.MailNickname,
            user.MobilePhone,
            user.OfficeLocation,
            user.OtherMails,
            user.PasswordPolicies,
            user.PasswordProfile,
            user.PostalCode,
            user.PreferredLanguage,
            user.ProxyAddresses,
            user.ShowInAddressList,
            user.State,
            user.StreetAddress,
            user.Surname,
            user.UserPrincipalName,

            user.Manager,

            user.DeletedDateTime,
            user.OnPremisesDomainName,
            user.OnPremisesSecurityIdentifier,
            user.OnPremisesImmutableId,
            user.OnPremisesSyncEnabled,
            user.OnPremisesLastSyncDateTime,

            user.AssignedLicenses,
            user.UserType,
        };

        public static readonly Expression<Func<Group, object>> SelectGroupExpression = group => new
        {
            group.Classification,
            group.CreatedDateTime,
            group.Description,
            group.DisplayName,
            group.ExpirationDateTime,
            group.GroupTypes,
            group.Id,
            group.Mail,
            group.MailNickname,
            group.MailEnabled,
            group.PreferredDataLocation,
            group.PreferredLanguage,
            group.ProxyAddresses,
            group.RenewedDateTime,
            group.SecurityEnabled,
            group.Theme,
            group.Visibility,

            group.Members,
            group.Owners,

            group.DeletedDateTime,
            group.OnPremisesDomainName,
            group.OnPremisesSecurityIdentifier,
            group.OnPremisesSyncEnabled,
            group.OnPremisesLastSyncDateTime,

            group.MembershipRule,
            group.IsAssignableToRole,
        };

        /// <summary>
        /// Holder of info about sync operation, used for tracing and logging.
        /// </summary>
        private class SyncAzureADObjectsOperationInfo
        {
            /// <summary>
            /// The target domain to sync.
            /// </summary>
            private readonly AzureADManagedDomain domain;

            /// <summary>
            /// Measures the time spent on sync operation.
            /// </summary>
            private readonly Stopwatch stopwatch = new Stopwatch();

            /// <summary>
            /// The target synchronizers.
            /// </summary>
            private readonly List<IDirectoryObjectSynchronizer> synchronizers = new List<IDirectoryObjectSynchronizer>();

            /// <summary>
            /// Initializes instance of this class.
            /// </summary>
            /// <param name="domain">Target domain to sync.</param>
            public SyncAzureADObjectsOperationInfo(AzureADManagedDomain domain)
            {
                this.domain = domain;
            }

            /// <summary>
            /// Target synchronizers.
            /// </summary>
            public List<IDirectoryObjectSynchronizer> Synchronizers => synchronizers;

            /// <summary>
            /// Measures the time spent on sync operation.
            /// </summary>
            public Stopwatch Stopwatch => stopwatch;

            /// <inheritdoc/>
            public override string ToString()
            {
                var tracetext = new StringBuilder();

                tracetext.AppendFormat(CultureInfo.CurrentCulture, DebugStrings.TraceUpdateAzureADCacheTemplate, domain.Name);
                tracetext.AppendLine();

                tracetext.AppendFormat(CultureInfo.CurrentCulture, DebugStrings.TraceTaskTemplate, taskName);
                tracetext.AppendLine();

                tracetext.AppendFormat(CultureInfo.CurrentCulture, DebugStrings.TraceDurationTemplate, Stopwatch.Elapsed);

                string? failures = GetFailuresAsString();
                if (!string.IsNullOrEmpty(failures))
                {
                    tracetext.AppendLine();
                    tracetext.Append(failures);
                }

                return tracetext.ToString();
            }

            /// <summary>
            /// Logs sync operation failures with <see cref="Logger"/>.
            /// </summary>
            public void LogOperation()
            {
                string? failures = GetFailuresAsString();
                if (!string.IsNullOrEmpty(failures))
                {
                    Logger.Log(Utils.SystemLog.LogMessagesService.AzureAdObjectCacheUpdated, new object[] { domain.Name, taskName, failures });
                }
            }

            private string? GetFailuresAsString()
            {
                StringBuilder? result = null;
                foreach (IDirectoryObjectSynchronizer synchronizer in synchronizers)
                {
                    // Failures from all synchronizers are joined with line breaks; the result is
                    // null, not empty, when there are none.
                    if (synchronizer.Result.Failures.Count > 0)
                    {
                        result ??= new StringBuilder();
                        foreach (AzureADSyncFailure failure in synchronizer.Result.Failures)
                        {
                            if (result.Length > 0)
                            {
                                result.AppendLine();
                            }

                            result.Append(failure);
                        }
                    }
                }

                return result?.ToString();
            }
        }

        /// <summary>
        /// Contains info about sync operation.
        /// </summary>
        private class SyncObjectsResult
        {
            /// <summary>
            /// The url to get next page of changed objects
            /// since the moment of last sync.
            /// </summary>
            public string? NextRequestUrl { get; set; }

            /// <summary>
            /// Indicates whether the sync made any changes.
            /// </summary>
            public bool HasModification { get; set; }

            /// <summary>
            /// Failures registered during the sync.
            /// </summary>
            public List<AzureADSyncFailure> Failures { get; } = new List<AzureADSyncFailure>();
        }

        /// <summary>
        /// The synchronizer for Azure objects.
        /// </summary>
        private abstract class DirectoryObjectSynchronizer<TObj, TDeltaPage, TDeletedObjectPage> : IDirectoryObjectSynchronizer
            where TObj : DirectoryObject, new()
            where TDeltaPage : BaseDeltaFunctionResponse
            where TDeletedObjectPage : BaseCollectionPaginationCountResponse
        {
            /// <summary>
            /// The context with save parameters, failure handler, etc.
            /// </summary>
            private readonly SaveAzureADObjectContext context;

            /// <summary>
            /// The backend store abstraction.
            /// </summary>
            private readonly AzureADObjectBackendStore backendStore;

            /// <summary>
            /// The graph client.
            /// </summary>
            private readonly GraphServiceClient graphClient;

            /// <summary>
            /// The classes for handling versions updates.
            /// </summary>
            private readonly AzureADSyncSchemaUpdates schemaUpdates;

            /// <summary>
            /// Collection that accumulates info about sync inside.
            /// </summary>
            private readonly SyncObjectsResult result;

            /// <summary>
            /// Gets all not supported properties for sync for each new object.
            /// </summary>
            private readonly Lazy<string[]?> unsupportedProps;

            /// <summary>
            /// Collects the IDs for objects to handle the pending for sync properties after syncing is done.
            /// </summary>
            private HashSet<string?>? idsToMarkUnsupportedProps;

            /// <summary>
            /// IDs of objects moved to deleted objects.
            /// </summary>
            private readonly HashSet<string> deletedObjectIds = new HashSet<string>(StringComparer.Ordinal);

            /// <summary>
            /// IDs of permanently deleted objects.
            /// </summary>
            private readonly List<string> permanentlyDeletedObjectIds = new List<string>();

            /// <summary>
            /// IDs of restored objects.
            /// </summary>
            private readonly List<string> restoredObjectIds = new List<string>();

            /// <summary>
            /// Initializes instance of this class.
            /// </summary>
            /// <param name="context">The context with save parameters, failure handler, etc.</param>
            /// <param name="backendStore">The backend store abstraction.</param>
            /// <param name="graphClient">The graph client.</param>
            /// <param name="schemaUpdates">The classes for handling versions updates.</param>
            protected DirectoryObjectSynchronizer(
                SaveAzureADObjectContext context,
                AzureADObjectBackendStore backendStore,
                GraphServiceClient graphClient,
                AzureADSyncSchemaUpdates schemaUpdates)
            {
                result = new SyncObjectsResult();

                this.context = context;
                this.backendStore = backendStore;
                this.graphClient = graphClient;
                this.schemaUpdates = schemaUpdates;

                // Not thread-safe by design; the value is computed on first use and reused for
                // every page of this run.
                unsupportedProps = new Lazy<string[]?>(CalculateUnsupportedPropsForNewObjects, false);
            }

            /// <summary>
            /// The resource type for directory object handled by this class.
            /// </summary>
            public abstract AzureADResource ADResource { get; }

            /// <inheritdoc/>
            public AzureADDeltaSyncTask.SyncObjectsResult Result => result;

            /// <inheritdoc/>
            public void MarkUnsupportedPropertiesAsPendingForSync(int lastKnownVersion, int newVersion)
            {
                string[] unsupportedProps = schemaUpdates.GetNotSupportedProperties(ADResource, lastKnownVersion, newVersion);
                if (unsupportedProps.Length > 0)
                {
                    BackendStore.MarkPropertiesAsPendingForSync(ADResource, unsupportedProps);
                }
            }

            /// <inheritdoc/>
            public void UnmarkUnsupportedPropertiesAsPendingForSync(int lastKnownVersion, int newVersion)
            {
                string[] unsupportedProps = schemaUpdates.GetNotSupportedProperties(ADResource, newVersion, lastKnownVersion);
                if (unsupportedProps.Length > 0)
                {
                    BackendStore.UnmarkPropertiesAsPendingForSync(ADResource, unsupportedProps);
                }
            }

            /// <inheritdoc/>
            public virtual async Task SyncObjects()
            {
                TDeltaPage? page = null;
                string? deltaRequestLink = BackendStore.LoadDeltaRequestUrl(ADResource);
                if (!string.IsNullOrEmpty(deltaRequestLink))
                {
                    // A stored delta link resumes change tracking from the last run. Null means
                    // the link was rejected or failed twice, so it is cleared and a full initial
                    // sync follows.
                    page = await TryGetDeltaPageAsync(deltaRequestLink);
                    if (page != null)
                    {
                        // Just to be safe, save the current time made before a sync starts as
                        // replication-independent date-time.
                        Context.WhenChangedToSet = DateTime.UtcNow;
                    }
                    else
                    {
                        // Clearing the stored link first means a failure during the full sync
                        // below still leads to another full sync on the next run rather than a
                        // retry of the rejected link.
                        BackendStore.SaveDeltaRequestUrl(ADResource, null);
                    }
                }

                // Perform initial sync.
                if (page == null)
                {
                    page = await GetInitialPageAsync();
                }

                // Let's seek next link first to be able to fetch next page while current one is being processed.
                TDeltaPage? lastPage;
                do
                {
                    // Prepare get next page operation while current one is being processed.
                    // We will not be fully parallel ('await' so far below) to have proper order to insert/update.
                    Task<TDeltaPage?>? nextPageTask = null;
                    // Starting the request here lets it run while ProcessObjectsInternal awaits
                    // below. Only one request is ever in flight ahead of processing.
                    if (!string.IsNullOrEmpty(page.OdataNextLink))
                    {
                        nextPageTask = GetNextPageAsync(page.OdataNextLink);
                    }

                    lastPage = page;

                    IList<TObj> objects = ExtractObjects(page);
                    if (objects.Count > 0)
                    {
                        await ProcessObjectsInternal(objects);
                    }

                    // The next page request was started before this page was processed, so network
                    // fetch overlaps with saving; awaiting it only here keeps pages saved strictly
                    // in order. When the page has no next link the loop ends and lastPage holds
                    // the page that carries the delta link.
                    page = (nextPageTask == null) ? null : await nextPageTask;
                }
                while (page != null);

                // Last synced delta, it will be used for periodical sync of changes.
                Result.NextRequestUrl = lastPage!.OdataDeltaLink;

                // Sync properties of restored objects.
                await SyncRestoredObjects();

                // Sync properties of deleted objects.
                await SyncDeletedObjects();

                // Deferred until all pages, restored and deleted objects are handled, so each id
                // is marked once even if it appeared on several pages; the set is non-null only
                // when unsupportedProps had at least one entry.
                if (idsToMarkUnsupportedProps != null)
                {
                    BackendStore.MarkPropertiesAsPendingForSync(idsToMarkUnsupportedProps, unsupportedProps.Value!);
                }

                // Failures are moved out of the context so the same failure is not reported again
                // by a later read of the context.
                SaveDirectoryObjectFailure[] failures = Context.GetFailures();
                if (failures.Length > 0)
                {
                    Context.ClearFailures();
                    Result.Failures.AddRange(failures);
                }
            }

            protected SaveAzureADObjectContext Context => context;

            protected AzureADObjectBackendStore BackendStore => backendStore;

            protected GraphServiceClient GraphClient => graphClient;

            protected abstract Task<TDeltaPage?> GetInitialPageAsync();

            protected abstract Task<TDeltaPage?> GetNextPageAsync(string nextLinkUrl);

            protected abstract Task<IList<TObj>> PrepareAliveObjectsBeforeSave(IList<TObj> page);

            protected abstract SaveDirectoryObjectResult SaveAliveObjects(IList<TObj> page);

            protected abstract Task SynchronizeRestoredObject(RestoredObjectPropertiesSynchronizer synchronizer, string azureId, CancellationToken cancellationToken);

            protected abstract IList<TObj> GetObjectsWaitingForSyncAfterRestore();

            protected abstract Task<TDeletedObjectPage?> GetDeletedObjects(string filter);

            protected abstract void SaveDeletedObjects(IList<TObj> directoryObjects, bool deletedPermanently);

            protected abstract IList<TObj> ExtractObjects(TDeltaPage page);

            protected abstract IList<TObj> ExtractObjects(TDeletedObjectPage page);

            /// <summary>
            /// Tries getting the delta page using the specified url, retrying once on failure.
            /// Returns null if the response had status code 410/400, where the delta link is invalid
            /// and all changes accumulated since the last sync are reset.
            /// This is the documented way https://learn.microsoft.com/en-us/graph/delta-query-overview?tabs=csharp.
            /// </summary>
            private async Task<TDeltaPage?> TryGetDeltaPageAsync(string deltaRequestLink)
            {
                // Two attempts in total. Any ODataError other than 410 or 400 is swallowed and
                // retried; after the second such failure null is returned, which the caller treats
                // the same as an expired link and falls back to a full sync. Exceptions that are
                // not ODataError propagate.
                const int goTryCount = 2;
                for (int c = 0; c < goTryCount; c++)
                {
                    try
                    {
                        return await GetNextPageAsync(deltaRequestLink);
                    }
                    catch (ODataError ex)
                    {
                        // Graph answers 410 or 400 when a delta link can no longer be used;
                        // retrying it would fail again, so the caller restarts from an initial
                        // sync.
                        if (ex.ResponseStatusCode == 410 || ex.ResponseStatusCode == 400)
                        {
                            return null;
                        }
                    }
                }

                return null;
            }

            private async Task ProcessObjectsInternal(IList<TObj> page)
            {
                List<TObj>? aliveObjects = null;
                foreach (TObj obj in page)
                {
                    // Entries without an id cannot be matched to stored objects and are dropped.
                    if (string.IsNullOrEmpty(obj.Id))
                    {
                        continue;
                    }

                    // A delta entry with "@removed" is a deletion, never an update, so it is not
                    // saved as an alive object.
                    if (IsObjectRemoved(obj, out bool isPermanentRemove))
                    {
                        if (isPermanentRemove)
                        {
                            // Permanent deletions are saved in bulk after all pages, in
                            // SyncDeletedObjects.
                            permanentlyDeletedObjectIds.Add(obj.Id);
                        }
                        else
                        {
                            // Objects already soft-deleted in the store are skipped so they are
                            // not deleted a second time.
                            if (!BackendStore.IsUnderDeletedObjectsContainer(obj.Id))
                            {
                                // There's no need to delete the objects which where previously just
                                // temporary removed and already moved to container for deleted objects.
                                // In other case delete the object.
                                deletedObjectIds.Add(obj.Id);
                            }
                        }

                        continue;
                    }

                    // An object being restored may still be among the deleted items in Azure AD,
                    // in this case it is skipped.
                    if (obj.IsObjectBeingRestored(Context.SelectValue))
                    {
                        // A restore reported by delta may arrive before Graph removes the object
                        // from deleted items; saving it now would revive an object that is still
                        // deleted. It is left for a later run.
                        if (BackendStore.IsUnderDeletedObjectsContainer(obj.Id))
                        {
                            if (await IsObjectDeletedInAzureAD(obj.Id))
                            {
                                continue;
                            }
                        }
                    }

                    // A later page can bring the object back after an earlier page reported it
                    // removed; removing the id here keeps the later state and prevents a soft
                    // delete at the end of the run.
                    deletedObjectIds.Remove(obj.Id);

                    // The list is created lazily so a page made only of deletions allocates
                    // nothing and skips saving.
                    aliveObjects ??= new List<TObj>(page.Count);
                    aliveObjects.Add(obj);
                }

                if (aliveObjects != null)
                {
                    IList<TObj> aliveObjectsAfterModification = await PrepareAliveObjectsBeforeSave(aliveObjects);
                    SaveDirectoryObjectResult saveResult = SaveAliveObjects(aliveObjectsAfterModification);
                    restoredObjectIds.AddRange(saveResult.RestoredObjectIds);
                    // Any saved alive object counts as a modification, even if stored values end
                    // up unchanged.
                    Result.HasModification = true;

                    // Collecting ids of created/changed users for syncing not supported by API properties later.
                    if (unsupportedProps.Value!.Length > 0)
                    {
                        idsToMarkUnsupportedProps ??= new HashSet<string?>(StringComparer.Ordinal);
                        idsToMarkUnsupportedProps.UnionWith(aliveObjectsAfterModification.Select(x => x.Id));
                    }
                }
            }

            private async Task<bool> IsObjectDeletedInAzureAD(string azureId)
            {
                try
                {
                    // Success means the id is still among deleted items.
                    await GraphClient.Directory.DeletedItems[azureId].GetAsync(null, Context.CancellationToken);
                    return true;
                }
                catch (ODataError ex) when (ex.ResponseStatusCode == 404)
                {
                    return false;
                }
                catch (Exception)
                {
                    // Any other failure counts as not deleted, so the object is treated as
                    // restored and saved.
                    return false;
                }
            }

            private async Task SyncRestoredObjects()
            {
                RestoredObjectPropertiesSynchronizer? synchronizer = null;

                if (restoredObjectIds.Count > 0)
                {
                    synchronizer = new RestoredObjectPropertiesSynchronizer(GraphClient, BackendStore);
                    foreach (string azureId in restoredObjectIds)
                    {
                        await SynchronizeRestoredObject(synchronizer, azureId, Context.CancellationToken);
                    }
                }

                // Objects flagged as waiting after restore in earlier runs are retried here too,
                // so a restore whose property sync failed before is completed later.
                IList<TObj> objectsWaitingForSynccingAfterRestore = GetObjectsWaitingForSyncAfterRestore();
                if (objectsWaitingForSynccingAfterRestore.Count > 0)
                {
                    synchronizer ??= new RestoredObjectPropertiesSynchronizer(GraphClient, BackendStore);
                    foreach (TObj obj in objectsWaitingForSynccingAfterRestore)
                    {
                        if (!string.IsNullOrEmpty(obj.Id))
                        {
                            await SynchronizeRestoredObject(synchronizer, obj.Id, Context.CancellationToken);
                        }
                    }
                }

                if (synchronizer != null)
                {
                    // Failures are added to the context; SyncDeletedObjects then moves all context
                    // failures into Result.
                    Context.AddFailures(synchronizer.Failures);
                }
            }

            private async Task SyncDeletedObjects()
            {
                if (deletedObjectIds.Count > 0)
                {
                    string[] deletedObjectsArray = deletedObjectIds.ToArray();

                    // We receiving deleted object in page size/count = 10 to reduce amount of data to handle each time.
                    const int pageCount = 10;

                    // Ids are queried in batches of 10, joined by "or" in one filter. For 23 ids
                    // the batches start at 0, 10 and 20, the last holding 3 ids.
                    for (int fromIndex = 0; fromIndex < deletedObjectsArray.Length; fromIndex += pageCount)
                    {
                        string filter = BuildObjectIdFilter(deletedObjectsArray, fromIndex, pageCount);

                        try
                        {
                            TDeletedObjectPage page = await GetDeletedObjects(filter).ConfigureAwait(false);
                            IList<TObj> objects = ExtractObjects(page);
                            if (objects.Count > 0)
                            {
                                // Found objects are saved with full deleted-item data and removed
                                // from the set, so only ids Graph did not list remain for the
                                // fallback below.
                                SaveDeletedObjects(objects, false);

                                foreach (TObj obj in objects)
                                {
                                    if (obj.Id != null)
                                    {
                                        deletedObjectIds.Remove(obj.Id);
                                    }
                                }

                                // A batch with results skips to the next batch; an empty batch or
                                // a 404 leaves all its ids in the set.
                                continue;
                            }
                        }
                        catch (ODataError ex) when (ex.ResponseStatusCode == 404)
                        {
                            // Nothing found
                        }
                    }

                    // The objects which not found in Azure as deleted objects processed at last, as not deleted at all,
                    // so kind of "soft delete" to move into container.
                    // Do that only fo Azure requested changed user being deleted that is "not modified for a few seconds
                    // required by Azure to actually delete user" => https://stackoverflow.com/questions/75512798/msgraph-returning-health-for-recently-deleted-users
                    // More over generally Azure could have a big lag before actually adding object into deleted objects
                    // container.
                    if (deletedObjectIds.Count > 0)
                    {
                        List<TObj> directoryObjects = new List<TObj>(deletedObjectIds.Count);
                        foreach (string objectId in deletedObjectIds)
                        {
                            // Ids still not found among deleted items are stored as soft-deleted
                            // with the current time as deletion time, since Graph may list them in
                            // deleted items only after a delay.
                            directoryObjects.Add(new TObj()
                            {
                                Id = objectId,
                                DeletedDateTime = DateTimeOffset.UtcNow,
                            });
                        }

                        SaveDeletedObjects(directoryObjects, false);
                    }
                }

                if (permanentlyDeletedObjectIds.Count > 0)
                {
                    // Permanently deleted objects need only the id to be removed from the store.
                    SaveDeletedObjects(permanentlyDeletedObjectIds.Select(id => new TObj() { Id = id }).ToArray(), true);
                }

                // Add failures that appeared during processing deleted/restored objects.
                Result.Failures.AddRange(Context.GetFailures());
                Context.ClearFailures();
            }

            /// <summary>
            /// Builds filter string with specified ids.
            /// </summary>
            /// <param name="ids">Collection with ids.</param>
            /// <param name="startIndex">Start index in collection.</param>
            /// <param name="count">Count of elements to extract starting from <paramref name="startIndex"/>.</param>
            /// <returns> Filter string like: id eq 'id1' or id eq 'id2'.</returns>
            private static string BuildObjectIdFilter(IList<string> ids, int startIndex, int count)
            {
                var builder = new StringBuilder();
                // Stops early when the batch runs past the end of the list; for startIndex 20,
                // count 10 and 23 ids it emits three clauses. Ids are inserted between quotes as
                // they are.
                for (int c = 0; c < count; c++)
                {
                    int index = startIndex + c;
                    if (index >= ids.Count)
                    {
                        break;
                    }

                    if (c != 0)
                    {
                        builder.Append(" or ");
                    }

                    builder.AppendFormat(
                        CultureInfo.InvariantCulture,
                        "id eq '{0}'",
                        ids[index]);
                }

                return builder.ToString();
            }

            /// <summary>
            /// Identifies the object as has been removed and its removal status.
            /// </summary>
            /// <param name="obj">Target object with info.</param>
            /// <param name="isPermanentRemove">Indicates whether removed permenatly, or it was just moved
            /// into deleted object container.</param>
            /// <returns><see langword="true"/> if object has been removed, otherwise <see langword="false"/>.</returns>
            private static bool IsObjectRemoved(DirectoryObject obj, out bool isPermanentRemove)
            {
                // Objects without "@removed" are alive. An "@removed" whose value cannot be read,
                // or reads as null, is taken as a soft delete; only reason "deleted", any case,
                // counts as permanent.
                isPermanentRemove = false;

                // "@removed" - used in change tracking to notify about deleted/resurrected resources.
                if (!AzureADExtensions.TryGetAdditionalProperty(obj, "@removed", out UntypedNode removedInfoNode))
                {
                    // Not found - exists.
                    return false;
                }

                // Found and contains info
                if (!removedInfoNode.TryGetValue(out AzureADRemovedInfo? info))
                {
                    // Found - just temp remove.
                    return true;
                }

                if (info == null)
                {
                    // No info about perm deletion, remove express.
                    return true;
                }

                isPermanentRemove = StringComparer.OrdinalIgnoreCase.Equals("deleted", info.Reason);

                return true;
            }

            private string[]? CalculateUnsupportedPropsForNewObjects()
            {
                return schemaUpdates.GetNotSupportedProperties(ADResource);
            }
        }

        /// <summary>
        /// Synchronizer of Azure users.
        /// </summary>
        private class DirectoryUserSynchronizer : DirectoryObjectSynchronizer<User, UserDeltaGetResponse, UserCollectionResponse>
        {
            private readonly DeltaResponseHandler<UserDeltaGetResponse> deltaResponseHandler = new DeltaResponseHandler<UserDeltaGetResponse>();

            /// <summary>
            /// Initializes instance of this class.
            /// </summary>
            /// <param name="context">The context with save parameters, failure handler, etc.</param>
            /// <param name="backendStore">The backend store abstraction.</param>
            /// <param name="graphClient">The graph client.</param>
            /// <param name="schemaUpdates">The classes for handling versions updates.</param>
            public DirectoryUserSynchronizer(
                SaveAzureADUserContext context,
                AzureADObjectBackendStore backendStore,
                GraphServiceClient graphClient,
                AzureADSyncSchemaUpdates schemaUpdates)
                : base(context, backendStore, graphClient, schemaUpdates)
            {
            }

            /// <summary>
            /// The resource type for directory object handled by this class,
            /// in this case the Users.
            /// </summary>
            public override AzureADResource ADResource => AzureADResource.Users;

            /// <inheritdoc/>
            public async override Task SyncObjects()
            {
                await base.SyncObjects();

                BackendStore.EnsureRecipientTypeDefinedForAllUsers((SaveAzureADUserContext)Context);
            }

            protected override Task<UserDeltaGetResponse?> GetInitialPageAsync()
            {
                return GraphClient.Users.Delta.GetAsDeltaGetResponseAsync(
                    config =>
                    {
                        // Query params
                        config.QueryParameters.Select = Context.SelectValue;

                        // Use Prefer minimal header
                        config.WithPreferMinimal();

                        config.WithResponseHandler(deltaResponseHandler);
                    },
                    Context.CancellationToken);
            }

            protected override Task<UserDeltaGetResponse?> GetNextPageAsync(string nextLinkUrl)
            {
                return GraphClient.Users.Delta.WithUrl(nextLinkUrl).GetAsDeltaGetResponseAsync(
                    config =>
                    {
                        // Use Prefer minimal header
                        config.WithPreferMinimal();

                        config.WithResponseHandler(deltaResponseHandler);
                    },
                    Context.CancellationToken);
            }

            protected override IList<User> ExtractObjects(UserDeltaGetResponse page) => (IList<User>)page.Value ?? Array.Empty<User>();

            protected override IList<User> ExtractObjects(UserCollectionResponse page) => (IList<User>)page.Value ?? Array.Empty<User>();

            protected async override Task<IList<User>> PrepareAliveObjectsBeforeSave(IList<User> page)
            {
                // We receiving minimal props in queries.
                string passwordProfileName = AzureADExtensions.ExtractPropertyName<User>(user => user.PasswordProfile);
                for (int i = 0; i < page.Count; i++)
                {
                    User user = page[i];
                    if (string.IsNullOrEmpty(user.Id))
                    {
                        continue;
                    }

                    // With the minimal preference only changed properties are returned, so a
                    // changed PasswordProfile may come back null; it is fetched separately. A
                    // failed fetch leaves it null.
                    if (AzureADExtensions.GetChangedPropertyNames<User>(user, Context.SelectValue).ContainsKey(passwordProfileName))
                    {
                        if (user.PasswordProfile == null)
                        {
                            User? additionalUser = await GetUserSafe(user.Id, userArg => userArg.PasswordProfile);
                            if (additionalUser?.PasswordProfile != null)
                            {
                                user.PasswordProfile = additionalUser.PasswordProfile;
                            }
                        }
                    }
                }

                return page;
            }

            protected override SaveDirectoryObjectResult SaveAliveObjects(IList<User> page)
            {
                SaveDirectoryObjectResult result = BackendStore.SaveUsers(page, (SaveAzureADUserContext)Context);

                // Only users with an OnPremisesImmutableId get on-premises attributes filled;
                // duplicate ids in a page are dropped.
                IEnumerable<string> objectIdsToSync = page
                    .Where(user => !string.IsNullOrEmpty(user.OnPremisesImmutableId))
                    .Select(user => user.Id)
                    .Distinct(StringComparer.Ordinal)!;

                BackendStore.OnPremiseAttributesSyncer.FillMissingAttributes(objectIdsToSync, SyncOnPremiseAttributesOptions.None, Context.CancellationToken);

                return result;
            }

            protected override Task SynchronizeRestoredObject(RestoredObjectPropertiesSynchronizer synchronizer, string azureId, CancellationToken cancellationToken)
            {
                return synchronizer.SyncUser(azureId, cancellationToken);
            }

            protected override IList<User> GetObjectsWaitingForSyncAfterRestore()
            {
                var getInfo = new GetAzureObjectsParams() { WaitingForSyncAfterRestore = true };
                return BackendStore.GetAzureUsers(getInfo, user => new { Id = user.Id });
            }

            protected override Task<UserCollectionResponse?> GetDeletedObjects(string filter)
            {
                return GraphClient.Directory.DeletedItems.GraphUser.GetAsync(config =>
                {
                    config.QueryParameters.Select = Context.SelectValue;
                    config.QueryParameters.Filter = filter;
                },
                Context.CancellationToken);
            }

            protected override void SaveDeletedObjects(IList<User> directoryObjects, bool deletedPermanently)
            {
                BackendStore.SaveDeletedUsers(directoryObjects, deletedPermanently, Context);
            }

            /// <summary>
            /// Gets user, returns null if getting failed.
            /// </summary>
            private async Task<User?> GetUserSafe(string? userId, Expression<Func<User, object>> select)
            {
                try
                {
                    return await GraphClient.Users[userId].GetAsync(
                        config => config.QueryParameters.Select = select.ExtractPropertyNames().ToArray(),
                        cancellationToken: Context.CancellationToken);
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Synchronizer of Azure groups.
        /// </summary>
        private class DirectoryGroupSynchronizer : DirectoryObjectSynchronizer<Group, GroupDeltaGetResponse, GroupCollectionResponse>
        {
            private readonly DeltaResponseHandler<GroupDeltaGetResponse> deltaResponseHandler = new DeltaResponseHandler<GroupDeltaGetResponse>();

            /// <summary>
            /// Initializes instance of this class.
            /// </summary>
            /// <param name="context">The context with save parameters, failure handler, etc.</param>
            /// <param name="backendStore">The backend store abstraction.</param>
            /// <param name="graphClient">The graph client.</param>
            /// <param name="schemaUpdates">The classes for handling versions updates.</param>
            public DirectoryGroupSynchronizer(
                SaveAzureADObjectContext context,
                AzureADObjectBackendStore backendStore,
                GraphServiceClient graphClient,
                AzureADSyncSchemaUpdates schemaUpdates)
                : base(context, backendStore, graphClient, schemaUpdates)
            {
            }

            /// <summary>
            /// The resource type for directory object handled by this class,
            /// in this case the Groups.
            /// </summary>
            public override AzureADResource ADResource => AzureADResource.Groups;

            /// <inheritdoc/>
            public async override Task SyncObjects()
            {
                await base.SyncObjects();

                var synchronizer = new NotSupportedByGraphApiGroupPropertiesSynchronizer(BackendStore);
                // Pending properties not served by Graph are synced after the delta round; any
                // change they make also counts as a modification.
                Result.HasModification |= synchronizer.SynchronizeForPending(Context.CancellationToken);
                Result.Failures.AddRange(synchronizer.Failures);
            }

            protected override Task<GroupDeltaGetResponse?> GetInitialPageAsync()
            {
                return GraphClient.Groups.Delta.GetAsDeltaGetResponseAsync(
                    config =>
                    {
                        // Query params
                        config.QueryParameters.Select = Context.SelectValue;

                        // Use Prefer minimal header
                        config
                            .WithPreferMinimal()
                            .WithResponseHandler(deltaResponseHandler);
                    },
                    Context.CancellationToken);
            }

            protected override Task<GroupDeltaGetResponse?> GetNextPageAsync(string nextLinkUrl)
            {
                return GraphClient.Groups.Delta.WithUrl(nextLinkUrl).GetAsDeltaGetResponseAsync(
                    config =>
                    {
                        // Use Prefer minimal header
                        config
                            .WithPreferMinimal()
                            .WithResponseHandler(deltaResponseHandler);
                    },
                    Context.CancellationToken);
            }

            protected override IList<Group> ExtractObjects(GroupDeltaGetResponse page) => (IList<Group>)page.Value ?? Array.Empty<Group>();

            protected override IList<Group> ExtractObjects(GroupCollectionResponse page) => (IList<Group>)page.Value ?? Array.Empty<Group>();

            protected async override Task<IList<Group>> PrepareAliveObjectsBeforeSave(IList<Group> page)
            {
                // Exchange detection uses the stored state of each group, so groups new to the
                // store are never treated as Exchange groups here.
                var groups = BackendStore.GetAzureGroups(page.Select(group => group.Id), group => new { group.GroupTypes, group.MailEnabled, group.OnPremisesSyncEnabled });

                var exchangeGroupIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (Group groupInStore in groups)
                {
                    // Mail-enabled groups that are not Microsoft 365 groups and not synced from
                    // on-premises take their display name from Exchange Online.
                    if (!string.IsNullOrEmpty(groupInStore.Id) &&
                        groupInStore.MailEnabled.GetValueOrDefault() &&
                        !groupInStore.IsM365Group())
                    {
                        // Exchange groups are cloud only groups. The OnPremisesSyncEnabled may be false, or it may be absent (with null value) for cloud only groups.
                        if (!groupInStore.OnPremisesSyncEnabled.GetValueOrDefault())
                        {
                            exchangeGroupIds.Add(groupInStore.Id);
                        }
                    }
                }

                // We receiving minimal props in queries.
                string displayNamePropName = AzureADExtensions.ExtractPropertyName<Group>(group => group.DisplayName);
                string visibilityPropertyName = AzureADExtensions.ExtractPropertyName<Group>(group => group.Visibility);
                foreach (Group group in page)
                {
                    if (string.IsNullOrEmpty(group.Id))
                    {
                        continue;
                    }

                    IDictionary<string, IList<string?>?> changes = AzureADExtensions.GetChangedPropertyNames<Group>(group, Context.SelectValue);
                    if (changes.ContainsKey(displayNamePropName))
                    {
                        if (exchangeGroupIds.Contains(group.Id))
                        {
                            MailEnabledGroupPropertySet? exGroup = GetGroupFromExchanged(group.Id);
                            // A failed or empty Exchange lookup leaves the display name as delta
                            // returned it.
                            if (exGroup?.DisplayName != null)
                            {
                                group.DisplayName = exGroup.DisplayName;
                            }
                        }
                        else
                        {
                            Group? azureGroup = await GetGroupFromAzureAD(group.Id,
                                groupArg => groupArg.DisplayName);

                            if (azureGroup?.DisplayName != null)
                            {
                                group.DisplayName = azureGroup.DisplayName;
                            }
                        }
                    }

                    if (changes.ContainsKey(visibilityPropertyName))
                    {
                        if (group.Visibility == null)
                        {
                            Group? additionalGroup = await GetGroupFromAzureAD(group.Id, groupArg => groupArg.Visibility);
                            if (additionalGroup?.Visibility != null)
                            {
                                group.Visibility = additionalGroup.Visibility;
                            }
                        }
                    }
                }

                return page;
            }

            protected override SaveDirectoryObjectResult SaveAliveObjects(IList<Group> page)
            {
                SaveDirectoryObjectResult result = BackendStore.SaveGroups(page, Context);

                if (result.CreatedObjectIds.Count > 0)
                {
                    // Collects ids of created groups.
                    var addedIds = new HashSet<string>(result.CreatedObjectIds, StringComparer.OrdinalIgnoreCase);

                    // Collects the created groups from the page.
                    var groupsNotSynchronizedByAdaxes = new List<Group>();
                    foreach (Group group in page)
                    {
                        // Remove keeps each created id matched once even if the page holds the
                        // same group twice.
                        if (addedIds.Remove(group.Id))
                        {
                            groupsNotSynchronizedByAdaxes.Add(group);
                        }
                    }

                    // Marks properties not supported by Graph API as pending for sync for the created groups.
                    if (groupsNotSynchronizedByAdaxes.Count > 0)
                    {
                        var synchronizer = new NotSupportedByGraphApiGroupPropertiesSynchronizer(BackendStore);
                        synchronizer.MarkPropertiesAsPendingForSync(groupsNotSynchronizedByAdaxes);
                    }
                }

                // Only groups with an on-premises SID get on-premises attributes and group
                // membership filled.
                IEnumerable<string> objectIdsToSync = page
                    .Where(group => !string.IsNullOrEmpty(group.OnPremisesSecurityIdentifier))
                    .Select(group => group.Id)
                    .Distinct(StringComparer.Ordinal)!;

                BackendStore.OnPremiseAttributesSyncer.FillMissingAttributes(objectIdsToSync, SyncOnPremiseAttributesOptions.SyncGroupMembership, Context.CancellationToken);

                return result;
            }

            protected override Task SynchronizeRestoredObject(RestoredObjectPropertiesSynchronizer synchronizer, string azureId, CancellationToken cancellationToken)
            {
                return synchronizer.SyncGroup(azureId, cancellationToken);
            }

            protected override IList<Group> GetObjectsWaitingForSyncAfterRestore()
            {
                var getInfo = new GetAzureGroupsParams() { WaitingForSyncAfterRestore = true };
                return BackendStore.GetAzureGroups(getInfo, group => new { Id = group.Id });
            }

            protected override Task<GroupCollectionResponse?> GetDeletedObjects(string filter)
            {
                return GraphClient.Directory.DeletedItems.GraphGroup.GetAsync(config =>
                {
                    config.QueryParameters.Select = Context.SelectValue;
                    config.QueryParameters.Filter = filter;
                },
                Context.CancellationToken);
            }

            protected override void SaveDeletedObjects(IList<Group> directoryObjects, bool deletedPermanently)
            {
                BackendStore.SaveDeletedGroups(directoryObjects, deletedPermanently, Context);
            }

            /// <summary>
            /// Gets the Exchange group specified with azure id.
            /// </summary>
            private MailEnabledGroupPropertySet? GetGroupFromExchanged(string azureId)
            {
                try
                {
                    // The executor is created per call and disposed on return; any failure yields
                    // null.
                    using var api = new ExchangePowerShellQueries(ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(BackendStore.ManagedDomain, false), true);
                    return api.GetDistributionGroup(
                        azureId,
                        ExchangeRecipientIdDescriptor.ExternalDirectoryObjectId,
                        Context.CancellationToken);
                }
                catch (Exception)
                {
                }

                return null;
            }

            private async Task<Group?> GetGroupFromAzureAD(string groupId, Expression<Func<Group, object>> selectExpression)
            {
                try
                {
                    return await GraphClient.Groups[groupId].GetAsync(
                        config => config.QueryParameters.Select = selectExpression.ExtractPropertyNames().ToArray(),
                        cancellationToken: Context.CancellationToken);
                }
                catch (ODataError ex) when (ex.ResponseStatusCode == 404)
                {
                    // Group not found.
                    return null;
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        /// <summary>
        /// Interface to syncing Azure directory objects.
        /// </summary>
        private interface IDirectoryObjectSynchronizer
        {
            /// <summary>
            /// Result of sync operations.
            /// </summary>
            SyncObjectsResult Result { get; }

            /// <summary>
            /// The resource type for directory object handled by this class.
            /// </summary>
            AzureADResource ADResource { get; }

            /// <summary>
            /// Given the previous saved schema version and new, marks all not supported attributes with AttributesPendingForSyncBit.NotSupportedByAzure.
            /// The not supported attributes determined based on service specific sute of the propery lists, marked with version-number-compatibility,
            /// where all not supported attributes have greated version number than version last supported by this version of Adaxes Tool.
            /// </summary>
            /// <param name="lastKnownVersion">The schema version last saved by the prior version of Adaxes Tool.</param>
            /// <param name="newVersion">The schema version last saved by the current version of Adaxes Tool.</param>
            void MarkUnsupportedPropertiesAsPendingForSync(int lastKnownVersion, int newVersion);

            /// <summary>
            /// Given the version from which the Adaxes will be downgraded and current version of schema,
            /// unmarks all not supported attributes with AttributesPendingForSyncBit.NotSupportedByAzure.
            /// The not supported attributes determined based on service specific sute of the propery lists, marked with version-number-compatibility,
            /// where all not supported attributes have greated version number than version last supported by this version of Adaxes Tool.
            /// So by unmarking them, we resetting ProsessingResultKind.Update for the Azure objects handling.
            /// </summary>
            /// <param name="lastKnownVersion">The schema version of version from which the Adaxes Tool will be downgraded.</param>
            /// <param name="newVersion">The schema version of current version to overwrite with schema version of new Adaxes to be in sync.</param>
            void UnmarkUnsupportedPropertiesAsPendingForSync(int lastKnownVersion, int newVersion);

            /// <summary>
            /// Performs syncing.
            /// </summary>
            Task SyncObjects();
        }
    }
}
