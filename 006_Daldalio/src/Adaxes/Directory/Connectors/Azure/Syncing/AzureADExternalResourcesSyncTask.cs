/*
 * Keeps the backend store's copy of extra Entra ID user and group data in step with Microsoft
 * Graph and Exchange Online, saving only values that differ from what is stored. ExecuteAsync runs
 * the steps in a fixed order: Microsoft 365 group settings, group properties handled by a separate
 * synchronizer, and sign-in timestamps, then per-user photos, profile fields, recipient types and
 * resource capacities. Graph steps walk stored ids in pages of ten through InvokeByPageAsync, and
 * Exchange steps walk them in batches of 128 through ProcessInBatches. Every step shares the
 * per-run FailureBuilder and the isAnyChanges flag. Together these decide what gets logged and
 * whether the update timestamp is written.
 */
using Azure;
using Microsoft.Graph;
using Microsoft.Graph.Beta.Models;
using Microsoft.Graph.Beta.Users.Item;
using Microsoft.Graph.Beta.Users.Item.Photo;
using Microsoft.Kiota.Abstractions;
using Microsoft.Kiota.Abstractions.Serialization;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Utils.SystemLog;
using System.Diagnostics;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;

/// <summary>
/// The fields failureBuilder and isAnyChanges are reset at the start of each ExecuteAsync call, so
/// one instance holds the state of one run at a time.
/// </summary>
internal class AzureADExternalResourcesSyncTask : AzureADSyncTaskBase
{
    private const string taskName = "Entra ID Domain External Resources Sync";

    /// <summary>
    /// Profile fields compared and saved for each user. The projection serves three purposes: it is
    /// compiled into userGetter to read values, its members are listed by GetPropertyInfos for
    /// comparison, and its property names become the Graph $select list.
    /// </summary>
    private static readonly Expression<Func<User, object?>> userExternalResourcesExpression =
        user => new
        {
            user.AboutMe,
            user.Birthday,
            user.Interests,
            user.MySite,
            user.PastProjects,
            user.Responsibilities,
            user.Schools,
            user.Skills
        };

    /// <summary>
    /// Only sign-in activity. It is used as the $select list of the filtered user query and as the
    /// projection for reading and saving stored sign-in data.
    /// </summary>
    private static readonly Expression<Func<User, object?>> signInActivityExpression =
        user => new
        {
            user.SignInActivity
        };

    /// <summary>
    /// Group settings, read only for Microsoft 365 groups and used in the same three ways as the
    /// user projection.
    /// </summary>
    private static readonly Expression<Func<Group, object?>> groupExternalResourcesExpression =
        group => new
        {
            group.AllowExternalSenders,
            group.AutoSubscribeNewMembers,
            group.HideFromAddressLists,
            group.HideFromOutlookClients
        };

    /// <summary>
    /// Number of stored ids handed to each Graph step at once. A page of ten fits in a single Graph
    /// batch of twenty requests.
    /// </summary>
    private const int pageSize = 10;
    /// <summary>
    /// Number of ids sent in one Exchange Online PowerShell query.
    /// </summary>
    private const int exchangeBatchSize = 128;
    /// <summary>
    /// Status code handled like 500, 503 and 504 when a batched photo lookup fails: the lookup is
    /// repeated on its own.
    /// </summary>
    private const int userDefinedResourceError = 555;

    /// <summary>
    /// Compiled once in the constructor so each comparison runs a delegate rather than an
    /// expression tree. Each returns the anonymous projection object whose properties
    /// GetPropertyInfos exposes.
    /// </summary>
    private readonly Func<User, object> userGetter;
    private readonly Func<Group, object> groupGetter;
    private readonly string[] userExternalProps;
    private readonly string[] signInActivityProps;
    private readonly string[] groupExternalProps;

    /// <summary>
    /// Created anew on each run, and every step adds to it. It throws FailureLimitExceededException
    /// when it reaches its cap.
    /// </summary>
    private FailureBuilder? failureBuilder;
    /// <summary>
    /// Set by any step that saves something. Only then is the last update timestamp stored.
    /// </summary>
    private bool isAnyChanges;

    public AzureADExternalResourcesSyncTask(AzureADManagedDomain managedDomain)
        : this(managedDomain, GraphServiceClientProvider.Instance)
    {
    }

    public AzureADExternalResourcesSyncTask(
        AzureADManagedDomain managedDomain,
        IGraphServiceClientProvider graphClientProvider
    ) : base(managedDomain,
        graphClientProvider)
    {
        userGetter = userExternalResourcesExpression.Compile();
        groupGetter = groupExternalResourcesExpression.Compile();
        // The property name arrays are built once here and reused as $select lists on every
        // request.
        userExternalProps = userExternalResourcesExpression.ExtractPropertyNames().ToArray();
        signInActivityProps = signInActivityExpression.ExtractPropertyNames().ToArray();
        groupExternalProps = groupExternalResourcesExpression.ExtractPropertyNames().ToArray();
    }

    /// <summary>
    /// Runs all steps in sequence. A step that hits NoPermissionsException stops only its own
    /// remaining pages, while reaching the failure cap or any other exception ends the whole run.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken token)
    {
        // Reset per run so the result of an earlier run cannot trigger the update timestamp.
        isAnyChanges = false;
        failureBuilder = new FailureBuilder(Domain.Name);
        var stopwatch = new Stopwatch();

        try
        {
            stopwatch.Start();
            try
            {
                // Group steps run before the user steps. Group ids and user ids are each read from
                // the store once per run.
                var groupIds = BackendStore.GetAllAzureGroupIds();
                await InvokeByPageAsync(groupIds, SyncGroupExternalResources, token);
                SyncGroupPropertiesNotSupportedByGraphApi(token);
                // Sign-in data comes from one filtered query over all users, not from stored id
                // pages.
                await SyncLastLogonTimestamp(token);

                var userIds = BackendStore.GetAllAzureUserIds();
                // Photos and profile fields both page over the same stored user id list.
                await InvokeByPageAsync(userIds, SyncPhotos, token);
                await InvokeByPageAsync(userIds, SyncUserExternalResources, token);
                SyncUserRecipientTypes(userIds, token);
                SyncResourceCapacity(token);
            }
            finally
            {
                stopwatch.Stop();
            }

            // Reached only when every step returned without throwing; failures collected below the
            // cap are logged here.
            LogOperation(stopwatch);
        }
        catch (OperationCanceledException)
        {
            // Rethrown so that a cancelled run writes neither timestamp.
            throw;
        }
        catch (FailureLimitExceededException)
        {
            // The cap was hit partway through a step. Everything gathered so far is logged grouped
            // by process, and the timestamps below are still written.
            failureBuilder!.LogLimitExceededError();
        }
        catch (Exception ex)
        {
            // Any other exception is logged once with the domain and task name, and the steps
            // after the failing one do not run.
            Logger.Log(LogMessagesService.ErrorUpdateAzureADObjectCache, [Domain.Name, taskName], new LogMessageOptions { Exception = ex });
        }

        // Written after every run that was not cancelled, whether or not steps failed. ToFileTime
        // converts the local time to a UTC file time.
        BackendStore.SaveLastSyncTimestamp(DateTime.Now.ToFileTime());
        if (isAnyChanges)
        {
            // Written only when some step actually saved data.
            BackendStore.SaveLastSyncUpdateTimestamp(DateTime.Now.ToFileTime());
        }
    }

    /// <summary>
    /// Compares each page's stored photo hashes with the current Graph eTags, then downloads and
    /// saves only the photos whose hash changed.
    /// </summary>
    private async Task SyncPhotos(IList<string> pageIds, CancellationToken token)
    {
        // Stored hashes are paired with photoInfos by position, so the store must return them in
        // pageIds order.
        var photoHashes = BackendStore.GetUserPhotoHashes(pageIds);
        // When the store returns nothing for the page, no Graph request is made.
        if (!photoHashes.Any())
        {
            return;
        }

        var photoInfos = await GetPhotoInfos(pageIds, token);
        for (var i = 0; i < photoInfos.Count; i++)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            // A null entry means the lookup failed and was already recorded. Otherwise the eTag is
            // checked against the stored hash; for example, a stored hash against a null eTag from
            // a 404 differs, so null is passed to SaveUserPhoto.
            if (photoInfos[i] != null && photoHashes[i] != photoInfos[i]!.PhotoHash)
            {
                AzureADPhoto? photo = null;
                // A null eTag means Graph reports no photo, so nothing is downloaded and photo
                // stays null.
                if (photoInfos[i]!.PhotoHash != null)
                {
                    var photoStream = await GraphClient.Users[photoInfos[i]!.UserId].Photo.Content
                        .GetAsync(cancellationToken: token);
                    if (photoStream != null)
                    {
                        // The content stream is copied fully into memory so the bytes can be
                        // stored together with the eTag they came with.
                        using var ms = new MemoryStream();
                        await photoStream.CopyToAsync(ms, token);
                        photo = new AzureADPhoto { PhotoHash = photoInfos[i]!.PhotoHash, PhotoBytes = ms.ToArray() };
                    }
                }

                // A store failure is recorded for this user and the loop continues with the next
                // one.
                try
                {
                    BackendStore.SaveUserPhoto(photoInfos[i]!.UserId, photo);
                    isAnyChanges = true;
                }
                catch (Exception ex)
                {
                    AddUserFailure(photoInfos[i]!.UserId, ex, AzureADSyncProcess.UserProfilePhotos);
                }

                photo = null;
            }
        }
    }

    private async Task<IList<PhotoInfo>> GetPhotoInfos(IList<string> userIds, CancellationToken token)
    {
        // Requests per Graph batch. The collection splits larger inputs into several batches, and
        // a page of ten users needs only one.
        const int batchSize = 20;
        var batchCollection = new BatchRequestContentCollection(GraphClient, batchSize);
        var requestIds = new string[userIds.Count];
        for (var i = 0; i < userIds.Count; i++)
        {
            var reqInfo = GraphClient.Users[userIds[i]].Photo.ToGetRequestInformation();
            // A fresh GUID per request lets each response be found again by the index of the user
            // it was made for.
            var requestId = Guid.NewGuid().ToString();
            requestIds[i] = requestId;
            await batchCollection.AddBatchRequestStepAsync(reqInfo, requestId);
        }

        var photoInfos = new List<PhotoInfo>();
        var responses = await GraphClient.Batch.PostAsync(batchCollection, token);
        for (var i = 0; i < userIds.Count; i++)
        {
            var photoInfo = new PhotoInfo { UserId = userIds[i] };
            try
            {
                // GetResponseByIdAsync throws ApiException for an unsuccessful step, and the
                // status checks below sort those out.
                var response = await responses.GetResponseByIdAsync<ProfilePhoto>(requestIds[i]);
                photoInfo.PhotoHash = response.GetMediaEtagData();
            }
            catch (ApiException ex)
            {
                // A 401 stops the photo step for all remaining pages. InvokeByPageAsync catches
                // NoPermissionsException, records one process failure and stops paging.
                if (ex.ResponseStatusCode == 401)
                {
                    throw new NoPermissionsException(
                        string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorSyncProfilePhotos,
                            Domain.Name), ex,
                        AzureADSyncProcess.UserProfilePhotos);
                }

                // Server-side errors and 555 get one direct retry through GetPhotoInfo, whose
                // result may be null.
                if (ex.ResponseStatusCode == 504 ||
                    ex.ResponseStatusCode == 503 ||
                    ex.ResponseStatusCode == 500 ||
                    ex.ResponseStatusCode == userDefinedResourceError)
                {
                    photoInfo = await GetPhotoInfo(userIds[i], token);
                }
                else
                {
                    // A 404 means the user has no photo, leaving PhotoHash null. Any other status
                    // is recorded as a failure for that user.
                    if (ex.ResponseStatusCode != 404)
                    {
                        AddUserFailure(userIds[i], ex, AzureADSyncProcess.UserProfilePhotos);
                    }
                }
            }

            // One entry per input id is added in input order, so the indexes line up with pageIds
            // in SyncPhotos.
            photoInfos.Add(photoInfo);
        }

        return photoInfos;
    }

    /// <summary>
    /// Single-user fallback for a failed batch step. Both 404 and 500 yield an entry with no hash;
    /// other errors are recorded and give null, which SyncPhotos skips.
    /// </summary>
    private async Task<PhotoInfo?> GetPhotoInfo(string userId, CancellationToken token)
    {
        try
        {
            var response = await GraphClient.Users[userId].Photo.GetAsync(cancellationToken: token);
            var photoHash = response.GetMediaEtagData();

            return new PhotoInfo { UserId = userId, PhotoHash = photoHash };
        }
        catch (ApiException ex)
        {
            if (ex.ResponseStatusCode == 404 || ex.ResponseStatusCode == 500)
            {
                return new PhotoInfo { UserId = userId };
            }

            AddUserFailure(userId, ex, AzureADSyncProcess.UserProfilePhotos);
        }

        return null;
    }

    /// <summary>
    /// Fetches each user of the page from Graph one at a time with the profile $select, and keeps
    /// only users whose values differ from the stored copy.
    /// </summary>
    private async Task SyncUserExternalResources(IList<string> pageIds, CancellationToken token)
    {
        // Only ids the store returns are checked against Graph.
        var backendStoreUsers = BackendStore.GetAzureUsers(pageIds, userExternalResourcesExpression);
        var page = new List<User>();

        foreach (var backendStoreUser in backendStoreUsers)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            User? user = null;

            try
            {
                user = await GraphClient.Users[backendStoreUser.Id!]
                    .GetAsync(config => config.QueryParameters.Select = userExternalProps,
                        token);
            }
            catch (ApiException ex)
            {
                // A 403 ends this step for every remaining page through InvokeByPageAsync.
                if (ex.ResponseStatusCode == 403)
                {
                    throw new NoPermissionsException(
                        string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorSyncUserData, Domain.Name), ex,
                        AzureADSyncProcess.UserExternalResource);
                }

                // A 400 is recorded for this user. Other statuses leave user null, so that user is
                // skipped without a failure.
                if (ex.ResponseStatusCode == 400)
                {
                    AddUserFailure(backendStoreUser.Id!, ex, AzureADSyncProcess.UserExternalResource);
                }
            }

            if (user != null)
            {
                // Copies the stored id onto the Graph object so it is saved under the same key.
                user.Id = backendStoreUser.Id;

                var properties = GetPropertyInfos(userExternalResourcesExpression);
                var changedProperties = new List<string>();

                // Both sides go through the same compiled getter, so the same PropertyInfo can
                // read each anonymous object.
                var userValue = userGetter(user);
                var backendStoreUserValue = userGetter(backendStoreUser);
                foreach (var property in properties)
                {
                    var userPropertyValue = property.Value.GetValue(userValue);
                    var backendStoreUserPropertyValue = property.Value.GetValue(backendStoreUserValue);
                    // Values are compared after normalizing. For example, a null Skills list and
                    // an empty one count as equal, so no change is recorded.
                    if (!AreValuesEqual(userPropertyValue, backendStoreUserPropertyValue))
                    {
                        changedProperties.Add(property.Key);
                    }
                }

                if (changedProperties.Any())
                {
                    // The names of the changed properties are attached under the key changes
                    // before the user is passed to SaveUsers.
                    user.AdditionalData!.Add("changes", changedProperties.ToArray());
                    page.Add(user);
                }

                user = null;
            }
        }

        // The whole page is saved in one call at the end; an empty page returns inside SaveUsers.
        SaveUsers(page, userExternalResourcesExpression,
            AzureADSyncProcess.UserExternalResource,
            token);
    }

    /// <summary>
    /// Queries Graph for users whose interactive or non-interactive sign-in is no older than one
    /// month before the newest stored timestamp, and pages through every result.
    /// </summary>
    private async Task SyncLastLogonTimestamp(CancellationToken token)
    {
        var maxLastLogonTimestamp = BackendStore.GetMaxAzureADLastLogonTimestamp();
        // Going back one month from the stored maximum re-reads recent sign-ins. With nothing
        // stored, the bound is DateTime.MinValue, which sets no practical lower limit.
        var sinceDate = maxLastLogonTimestamp?.AddMonths(-1)
            .ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture) ??
                        DateTime.MinValue.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        var filter =
            $"signInActivity/lastSignInDateTime ge {sinceDate} or signInActivity/lastNonInteractiveSignInDateTime ge {sinceDate}";

        try
        {
            var result = await GraphClient.Users
                .GetAsync(request =>
                    {
                        request.QueryParameters.Filter = filter;
                        request.QueryParameters.Select = signInActivityProps;
                    },
                    token);

            SaveUsersSignInActivity(result!.Value!, token);

            // Follows OdataNextLink until Graph returns no next page. Each page is compared and
            // saved before the next one is requested.
            while (result.OdataNextLink != null)
            {
                result = await GraphClient.Users.WithUrl(result.OdataNextLink).GetAsync(cancellationToken: token);
                SaveUsersSignInActivity(result!.Value!, token);
            }
        }
        catch (ApiException ex)
        {
            // Any Graph error on any page becomes a single process-level failure, and the pages
            // after it are not requested.
            var message = string.Format(
                CultureInfo.CurrentCulture,
                DirectoryStrings.ErrorSyncLastLogonTimestamp,
                Domain.Name);

            failureBuilder!.Add(new SaveAzureProcessFailure(ex, message),
                AzureADSyncProcess.LastLogonTimestamp);
        }
    }

    /// <summary>
    /// Maps the Graph page by id, loads stored sign-in data for those ids, and saves only users
    /// whose latest sign-in moved.
    /// </summary>
    private void SaveUsersSignInActivity(IList<User> page, CancellationToken token)
    {
        var idUserMapping = new Dictionary<string, User>();
        foreach (var user in page)
        {
            // Dictionary.Add throws on a repeated id, so each id must appear only once per Graph
            // page.
            idUserMapping.Add(user.Id!, user);
        }

        var ids = idUserMapping.Keys.ToArray();

        var backendStoreUsers = BackendStore.GetAzureUsers(ids, signInActivityExpression);

        var changedUsers = new List<User>();
        foreach (var backendStoreUser in backendStoreUsers)
        {
            // Users the store does not return are not saved.
            if (idUserMapping.TryGetValue(backendStoreUser.Id!, out var user) &&
                IsLastLogonTimestampChanged(user.SignInActivity!, backendStoreUser.SignInActivity))
            {
                changedUsers.Add(user);
            }
        }

        if (changedUsers.Any())
        {
            SaveUsers(changedUsers, signInActivityExpression, AzureADSyncProcess.LastLogonTimestamp, token);
        }
    }

    /// <summary>
    /// Decides whether the stored timestamp needs replacing. A missing stored value always counts
    /// as changed, and Graph data with neither timestamp never does.
    /// </summary>
    private static bool IsLastLogonTimestampChanged(SignInActivity? azureSignInActivity,
        SignInActivity? backendSignInActivity)
    {
        if (backendSignInActivity == null || backendSignInActivity.LastSignInDateTime == null)
        {
            return true;
        }

        if (azureSignInActivity == null ||
            ((azureSignInActivity.LastSignInDateTime == null) &&
             (azureSignInActivity.LastNonInteractiveSignInDateTime == null)))
        {
            return false;
        }

        // Takes the later of the two Graph timestamps, or whichever one is present. For example,
        // interactive at 10:00:00 and non-interactive at 10:05:00 give 10:05:00.
        var lastSignInDateTime = azureSignInActivity.LastSignInDateTime != null &&
                                 azureSignInActivity.LastNonInteractiveSignInDateTime != null
            ? azureSignInActivity.LastSignInDateTime.Value >
              azureSignInActivity.LastNonInteractiveSignInDateTime.Value
                ? azureSignInActivity.LastSignInDateTime.Value
                : azureSignInActivity.LastNonInteractiveSignInDateTime.Value
            :
            azureSignInActivity.LastSignInDateTime != null &&
            azureSignInActivity.LastNonInteractiveSignInDateTime == null
                ? azureSignInActivity.LastSignInDateTime.Value
                :
                azureSignInActivity.LastSignInDateTime == null &&
                azureSignInActivity.LastNonInteractiveSignInDateTime != null
                    ? azureSignInActivity.LastNonInteractiveSignInDateTime.Value
                    : default;

        // Only the stored LastSignInDateTime is compared, and differences of one second or less
        // are ignored. Stored 10:05:00.4 against 10:05:00 gives 0.4 s, so no change; 10:05:02
        // gives 2 s, so a change.
        var timeDiff = (lastSignInDateTime.UtcDateTime - backendSignInActivity.LastSignInDateTime.Value.UtcDateTime)
            .Duration();
        var timeReserve = TimeSpan.FromSeconds(1);
        if (timeDiff > timeReserve)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Reads Exchange recipient types for all stored users in batches of 128, looked up by external
    /// directory object id, and saves them when the store reports a change.
    /// </summary>
    private void SyncUserRecipientTypes(IList<string> userIds, CancellationToken token)
    {
        // Domains without Exchange services skip this step entirely.
        if (!Domain.HasExchangeServices)
        {
            return;
        }

        // One query object serves every batch and disposes its executor when the method returns.
        using var queries = new ExchangePowerShellQueries(
            ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(
                Domain),
            disposeExecutor: true);

        ProcessInBatches(userIds, token, (batch, ct) => ExecuteExchangeBatch(
            queries, batch, ct,
            (q, ids, t) => q.GetRecipientTypes(ids, ExchangeRecipientIdDescriptor.ExternalDirectoryObjectId, t),
            (ids, result) =>
            {
                // The store's return value decides whether this batch counts as a change.
                if (BackendStore.SaveUserRecipientTypes(ids, result))
                {
                    isAnyChanges = true;
                }
            },
            (id, ex) => AddUserFailure(id, ex, AzureADSyncProcess.UserRecipientTypes)));
    }

    /// <summary>
    /// Same flow as recipient types, but only for users the store lists as resource mailboxes.
    /// </summary>
    private void SyncResourceCapacity(CancellationToken token)
    {
        if (!Domain.HasExchangeServices)
        {
            return;
        }

        var resourceUserIds = BackendStore.GetResourceMailboxUserIds();
        // With no resource mailboxes, no PowerShell executor is created.
        if (resourceUserIds.Count == 0)
        {
            return;
        }

        using var queries = new ExchangePowerShellQueries(
            ExchangeOnlinePowerShellCommandExecutorFactory.Singleton.CreateExecutor(
                Domain),
            disposeExecutor: true);

        ProcessInBatches(resourceUserIds, token, (batch, ct) => ExecuteExchangeBatch(
            queries, batch, ct,
            (q, ids, t) => q.GetResourceCapacities(ids, ExchangeRecipientIdDescriptor.ExternalDirectoryObjectId, t),
            (ids, result) =>
            {
                if (BackendStore.SaveResourceCapacities(ids, result))
                {
                    isAnyChanges = true;
                }
            },
            (id, ex) => AddUserFailure(id, ex, AzureADSyncProcess.ResourceCapacity)));
    }

    /// <summary>
    /// Splits ids into lists of 128 and calls batchAction for each; for example, 300 ids give
    /// batches of 128, 128 and 44. Cancellation stops before the next id, without calling the
    /// action for the partial batch.
    /// </summary>
    private void ProcessInBatches(IList<string> ids, CancellationToken token, Action<List<string>, CancellationToken> batchAction)
    {
        // The same list is cleared and reused after each call, so a batch action must not keep a
        // reference to it.
        var batch = new List<string>(exchangeBatchSize);
        foreach (var id in ids)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            batch.Add(id);

            if (batch.Count == exchangeBatchSize)
            {
                batchAction(batch, token);
                batch.Clear();
            }
        }

        if (batch.Count > 0)
        {
            batchAction(batch, token);
        }
    }

    /// <summary>
    /// Runs one query and one save for a batch. Cancellation is checked before the query and again
    /// before saving, so a result arriving after cancellation is dropped.
    /// </summary>
    private static void ExecuteExchangeBatch<T>(
        ExchangePowerShellQueries queries,
        List<string> objectIds,
        CancellationToken token,
        Func<ExchangePowerShellQueries, List<string>, CancellationToken, T> queryFunc,
        Action<List<string>, T> saveFunc,
        Action<string, Exception> addFailure)
    {
        try
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            var result = queryFunc(queries, objectIds, token);

            if (token.IsCancellationRequested)
            {
                return;
            }

            saveFunc(objectIds, result);
        }
        catch (OperationCanceledException)
        {
            // Rethrown so that cancellation is never recorded as a per-id failure.
            throw;
        }
        catch (Exception ex)
        {
            // Any other error is charged to every id in the batch, so with 128 ids one error adds
            // 128 failures. addFailure may itself throw once the failure cap is reached.
            foreach (var id in objectIds)
            {
                addFailure(id, ex);
            }
        }
    }

    /// <summary>
    /// Limited to Microsoft 365 groups, as decided from stored GroupTypes. Fetches all of them
    /// through one Graph batch collection and saves those with changed settings.
    /// </summary>
    private async Task SyncGroupExternalResources(IList<string> groupIds, CancellationToken token)
    {
        var microsoftGroupIds = new List<string>();
        var groups = BackendStore.GetAzureGroups(groupIds, group => new { group.GroupTypes });
        foreach (var group in groups)
        {
            if (group.IsM365Group())
            {
                microsoftGroupIds.Add(group.Id!);
            }
        }

        if (microsoftGroupIds.Count == 0)
        {
            return;
        }

        // Stored groups are paired with microsoftGroupIds by position below, so the store must
        // return them in request order.
        var backendStoreGroups =
            BackendStore.GetAzureGroups(microsoftGroupIds, groupExternalResourcesExpression);
        var page = new List<Group>();

        const int batchSize = 20;
        var batchCollection = new BatchRequestContentCollection(GraphClient, batchSize);
        var requestIds = new string[microsoftGroupIds.Count];
        for (var i = 0; i < microsoftGroupIds.Count; i++)
        {
            var reqInfo = GraphClient.Groups[microsoftGroupIds[i]].ToGetRequestInformation(request =>
            {
                request.QueryParameters.Select = groupExternalProps;
            });

            var requestId = Guid.NewGuid().ToString();
            requestIds[i] = requestId;
            await batchCollection.AddBatchRequestStepAsync(reqInfo, requestId);
        }

        var responses = await GraphClient.Batch.PostAsync(batchCollection, token);
        for (var i = 0; i < microsoftGroupIds.Count; i++)
        {
            try
            {
                var response = await responses.GetResponseByIdAsync<Group>(requestIds[i]);
                var properties = GetPropertyInfos(groupExternalResourcesExpression);
                var changedProperties = new List<string>();

                var groupValue = groupGetter(response);
                var backendStoreGroupValue = groupGetter(backendStoreGroups[i]);
                foreach (var property in properties)
                {
                    var groupPropertyValue = property.Value.GetValue(groupValue);
                    var backendStoreGroupPropertyValue = property.Value.GetValue(backendStoreGroupValue);
                    if (!AreValuesEqual(groupPropertyValue, backendStoreGroupPropertyValue))
                    {
                        changedProperties.Add(property.Key);
                    }
                }

                if (changedProperties.Any())
                {
                    response.AdditionalData!.Add("changes", changedProperties.ToArray());
                    page.Add(response);
                }
            }
            catch (ApiException ex)
            {
                // A 403 ends this step for every remaining page through InvokeByPageAsync.
                if (ex.ResponseStatusCode == 403)
                {
                    throw new NoPermissionsException(
                        string.Format(CultureInfo.CurrentCulture, DirectoryStrings.ErrorSyncGroupData, Domain.Name), ex,
                        AzureADSyncProcess.GroupExternalResource);
                }

                // A 401 is recorded against this group. Other statuses skip the group without a
                // failure.
                if (ex.ResponseStatusCode == 401)
                {
                    AddGroupFailure(backendStoreGroups[i].Id!, ex);
                }
            }
        }

        if (page.Any())
        {
            var context =
                new SaveAzureADObjectContext(groupExternalResourcesExpression, false, true, token);
            BackendStore.SaveGroups(page, context);
            var failures = context.GetFailures();
            if (failures.Any())
            {
                failureBuilder!.AddRange(failures,
                    AzureADSyncProcess.GroupExternalResource);
            }

            // Set even when some groups failed to save.
            isAnyChanges = true;
        }
    }

    /// <summary>
    /// Delegates to a separate synchronizer. The |= keeps a change already flagged by earlier
    /// steps, and the synchronizer's failures are filed under group external resources.
    /// </summary>
    private void SyncGroupPropertiesNotSupportedByGraphApi(CancellationToken token)
    {
        var synchronizer = new NotSupportedByGraphApiGroupPropertiesSynchronizer(BackendStore);
        isAnyChanges |= synchronizer.SynchronizeForAll(token);
        failureBuilder!.AddRange(synchronizer.Failures, AzureADSyncProcess.GroupExternalResource);
    }

    /// <summary>
    /// Maps each member of the projection's anonymous type to its property. The key is the JSON
    /// name when a JsonPropertyNameAttribute gives one, otherwise the lower camel case form of the
    /// member name. The properties belong to the anonymous type, which is why they can read the
    /// objects returned by the compiled getters.
    /// </summary>
    private static Dictionary<string, PropertyInfo> GetPropertyInfos<T>(
        Expression<Func<T, object?>> expression)
    {
        // The cast requires the lambda body to be a new expression; any other body throws
        // InvalidCastException.
        var body = (NewExpression)expression.Body;
        var result = new Dictionary<string, PropertyInfo>();

        foreach (var member in body.Members!)
        {
            var name = string.Empty;

            var jsonAttribute = member.GetCustomAttribute<JsonPropertyNameAttribute>();
            if (jsonAttribute != null &&
                !string.IsNullOrWhiteSpace(jsonAttribute.Name))
            {
                name = jsonAttribute.Name;
            }
            else
            {
                name = StringHelper.ConvertIdentifierToLowerCamelCase(member.Name);
            }

            // Two members that map to the same name would make Add throw.
            result.Add(name, (PropertyInfo)member);
        }

        return result;
    }

    /// <summary>
    /// Looks up the stored display name so the failure names the user. When the store has no single
    /// match, only the id is reported.
    /// </summary>
    private void AddUserFailure(string userId, Exception e, AzureADSyncProcess syncProcess)
    {
        var users = BackendStore.GetAzureUsers([userId], user => new { user.DisplayName });
        User failureObject;
        if (users.Count == 1)
        {
            failureObject = users[0];
        }
        else
        {
            failureObject = new User { Id = userId };
        }

        failureBuilder!.Add(new SaveDirectoryObjectFailure(failureObject, e), syncProcess);
    }

    /// <summary>
    /// Same lookup as AddUserFailure, always filed under group external resources.
    /// </summary>
    private void AddGroupFailure(string groupId, Exception e)
    {
        var groups = BackendStore.GetAzureGroups([groupId], group => new { group.DisplayName });
        Group failureObject;
        if (groups.Count == 1)
        {
            failureObject = groups[0];
        }
        else
        {
            failureObject = new Group { Id = groupId };
        }

        failureBuilder!.Add(new SaveDirectoryObjectFailure(failureObject, e), AzureADSyncProcess.GroupExternalResource);
    }

    /// <summary>
    /// Values are normalized first, so null, empty strings, empty string lists and DateTimeOffsets
    /// on DateTime.MinValue's day all compare as missing.
    /// </summary>
    private static bool AreValuesEqual(object? obj1, object? obj2)
    {
        obj1 = NormalizeValueForCompare(obj1);
        obj2 = NormalizeValueForCompare(obj2);

        if (obj1 == null && obj2 == null)
        {
            return true;
        }

        if (obj1 == null || obj2 == null)
        {
            return false;
        }

        // String sequences are compared as sets, ignoring order, so [x, y] equals [y, x]. A single
        // string is IEnumerable<char>, not IEnumerable<string>, so it falls through to Equals.
        var array = obj1 as IEnumerable<string>;
        if (array != null)
        {
            var secondArray = obj2 as IEnumerable<string>;
            if (secondArray == null)
            {
                return false;
            }

            var set = new HashSet<string>(array);
            foreach (var item in secondArray)
            {
                // Each item of the second list must remove a distinct entry. [a] against [a, a]
                // fails on the second a, while [a, a] against [a] passes because the set holds a
                // only once.
                if (!set.Remove(item))
                {
                    return false;
                }
            }

            // Items left in the set exist only in the first list, so the lists differ.
            return set.Count == 0;
        }


        // Scalars such as boxed bool values compare by value through Equals.
        return Equals(obj1, obj2);
    }

    private static object? NormalizeValueForCompare(object? value)
    {
        switch (value)
        {
            case null:
                return null;
            case string strValue when string.IsNullOrEmpty(strValue):
                return null;
            // Any time on the UTC date of DateTime.MinValue counts as unset.
            case DateTimeOffset dtValue when dtValue.UtcDateTime.Date == DateTime.MinValue:
                return null;
            default:
                {
                    // An empty string list is treated like null, so an empty list and a missing
                    // one match.
                    if (value is IEnumerable<string> enumerableValue && enumerableValue.IsNullOrEmpty())
                    {
                        return null;
                    }

                    break;
                }
        }

        return value;
    }

    /// <summary>
    /// Saves a page with a user context built from the given projection. Store failures are filed
    /// under the given process, and any non-empty page flags a change.
    /// </summary>
    private void SaveUsers(
        IList<User> page,
        Expression<Func<User, object?>> expression,
        AzureADSyncProcess syncProcess,
        CancellationToken token)
    {
        if (!page.Any())
        {
            return;
        }

        var context = new SaveAzureADUserContext(Domain, expression, false, false, token);
        BackendStore.SaveUsers(page, context);
        var failures = context.GetFailures();
        if (failures.Any())
        {
            failureBuilder!.AddRange(failures, syncProcess);
        }

        isAnyChanges = true;
    }

    /// <summary>
    /// Feeds ids to action in pages of ten; for example, 23 ids give pages of 10, 10 and 3.
    /// </summary>
    private async Task InvokeByPageAsync(IList<string> ids, Func<IList<string>, CancellationToken, Task> action,
        CancellationToken token)
    {
        var userPage = new List<string>();
        for (var i = 0; i < ids.Count; i++)
        {
            if (token.IsCancellationRequested)
            {
                return;
            }

            userPage.Add(ids[i]);

            // A page is sent when it is full or when the last id has been added.
            if ((userPage.Count == pageSize) ||
                (i == ids.Count - 1 && (userPage.Count < pageSize)))
            {
                try
                {
                    await action(userPage, token);
                }
                catch (NoPermissionsException ex)
                {
                    // A missing permission is recorded once for the process and ends paging for
                    // this step only; later steps in ExecuteAsync still run.
                    failureBuilder!.Add(new SaveAzureProcessFailure(ex.Exception, ex.Message),
                        ex.AzureADSyncProcess);
                    break;
                }

                // The list is reused, so actions must not hold on to it after their task
                // completes.
                userPage.Clear();
            }
        }
    }

    /// <summary>
    /// Logs the collected failures when there are any.
    /// </summary>
    private void LogOperation(Stopwatch stopwatch)
    {
        if (failureBuilder!.Count > 0)
        {
            failureBuilder.LogFailures();
        }
        else
        {
            var additionalInfo = new StringBuilder();
            additionalInfo.AppendFormat(CultureInfo.CurrentCulture, DebugStrings.TraceUpdateAzureADCacheTemplate,
                Domain.Name);
            additionalInfo.AppendLine();
            additionalInfo.AppendFormat(CultureInfo.CurrentCulture, DebugStrings.TraceTaskTemplate, taskName);
            additionalInfo.AppendLine();
            additionalInfo.AppendFormat(CultureInfo.CurrentCulture, DebugStrings.TraceDurationTemplate,
                stopwatch.Elapsed);
        }
    }

    /// <summary>
    /// Pairs a user id with the photo eTag; a null hash means Graph reported no photo.
    /// </summary>
    private class PhotoInfo
    {
        public string UserId { get; set; } = null!;

        public string? PhotoHash { get; set; }
    }

    /// <summary>
    /// Signals that a Graph call was refused. It carries the Graph exception and the process, so
    /// InvokeByPageAsync can record them as one process-level failure.
    /// </summary>
    private class NoPermissionsException : Exception
    {
        public NoPermissionsException(string message, Exception exception,
            AzureADSyncProcess azureADSyncProcess) : base(message)
        {
            Exception = exception;
            AzureADSyncProcess = azureADSyncProcess;
        }

        public Exception Exception { get; }

        public AzureADSyncProcess AzureADSyncProcess { get; set; }
    }

    /// <summary>
    /// Thrown by FailureBuilder.Add and caught in ExecuteAsync, where it ends the run.
    /// </summary>
    private class FailureLimitExceededException : Exception
    {
    }

    /// <summary>
    /// Groups failures for logging; LogLimitExceededError lists processes in the order declared
    /// here.
    /// </summary>
    private enum AzureADSyncProcess
    {
        UserProfilePhotos,
        UserExternalResource,
        GroupExternalResource,
        UserRecipientTypes,
        LastLogonTimestamp,
        ResourceCapacity
    }

    /// <summary>
    /// Collects one run's failures, tagged by process, and writes them to the log.
    /// </summary>
    private class FailureBuilder
    {
        /// <summary>
        /// The failure that brings the count to 1000 is stored before the throw, so it still
        /// appears in the log.
        /// </summary>
        private const int maxCount = 1000;

        private readonly List<ProcessFailure> processFailures = [];
        private readonly string managedDomainName;

        public FailureBuilder(string managedDomainName)
        {
            this.managedDomainName = managedDomainName;
        }

        public int Count => processFailures.Count;

        public void Add(AzureADSyncFailure failure, AzureADSyncProcess syncProcess)
        {
            processFailures.Add(new ProcessFailure(failure, syncProcess));
            if (processFailures.Count >= maxCount)
            {
                throw new FailureLimitExceededException();
            }
        }

        public void AddRange(IEnumerable<AzureADSyncFailure> failures, AzureADSyncProcess syncProcess)
        {
            foreach (var failure in failures)
            {
                Add(failure, syncProcess);
            }
        }

        /// <summary>
        /// Writes one section per process that has failures. Each section is headed by the process
        /// message and followed by its failures in the order they were added.
        /// </summary>
        public void LogLimitExceededError()
        {
            var additionalInfo = new StringBuilder();
            var processes = Enum.GetValues(typeof(AzureADSyncProcess));
            foreach (var syncProcess in processes)
            {
                if (processFailures.Any(c => c.Process == (AzureADSyncProcess)syncProcess))
                {
                    additionalInfo.AppendLine(GetStringByProcess((AzureADSyncProcess)syncProcess));
                    additionalInfo.AppendLine();

                    foreach (var failure in processFailures)
                    {
                        if (failure.Process == (AzureADSyncProcess)syncProcess)
                        {
                            // Process-level failures are rebuilt with
                            // AzureADSyncFailure.ErrorFailure and the extra flag before printing,
                            // rather than printed as stored.
                            if (failure.Failure is SaveAzureProcessFailure pf)
                            {
                                var trimmedPf = new SaveAzureProcessFailure(pf.Exception,
                                    AzureADSyncFailure.ErrorFailure, true);
                                additionalInfo.AppendLine(trimmedPf.ToString());
                            }
                            else
                            {
                                additionalInfo.AppendLine(failure.Failure.ToString());
                            }

                            additionalInfo.AppendLine();
                        }
                    }
                }
            }

            Logger.Log(LogMessagesService.SyncStopped, new LogMessageOptions { AdditionalInfo = additionalInfo });
        }


        /// <summary>
        /// Blank lines separate entries. Only SaveDirectoryObjectFailure entries get a process
        /// heading; other failures are printed as they are.
        /// </summary>
        public void LogFailures()
        {
            var additionalInfo = new StringBuilder();
            foreach (var failure in processFailures)
            {
                if (additionalInfo.Length > 0)
                {
                    additionalInfo.AppendLine();
                }

                if (failure.Failure is SaveDirectoryObjectFailure)
                {
                    additionalInfo.AppendLine(GetStringByProcess(failure.Process));
                }

                additionalInfo.AppendLine(failure.Failure.ToString());
            }

            Logger.Log(LogMessagesService.SyncStopped, new LogMessageOptions { AdditionalInfo = additionalInfo });
        }

        /// <summary>
        /// Each of the six processes has a message; the empty string is returned only for a value
        /// outside them.
        /// </summary>
        private string GetStringByProcess(AzureADSyncProcess process)
        {
            if (process == AzureADSyncProcess.UserExternalResource)
            {
                return string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorSyncUserData, managedDomainName);
            }

            if (process == AzureADSyncProcess.UserProfilePhotos)
            {
                return string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorSyncProfilePhotos,
                    managedDomainName);
            }

            if (process == AzureADSyncProcess.LastLogonTimestamp)
            {
                return string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorSyncLastLogonTimestamp,
                    managedDomainName);
            }

            if (process == AzureADSyncProcess.GroupExternalResource)
            {
                return string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorSyncGroupData,
                    managedDomainName);
            }

            if (process == AzureADSyncProcess.UserRecipientTypes)
            {
                return string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorSyncUserRecipientType,
                    managedDomainName);
            }

            if (process == AzureADSyncProcess.ResourceCapacity)
            {
                return string.Format(CultureInfo.InvariantCulture, DirectoryStrings.ErrorSyncResourceCapacity,
                    managedDomainName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Immutable pair of a failure and the process it came from.
        /// </summary>
        private class ProcessFailure
        {
            public ProcessFailure(AzureADSyncFailure failure, AzureADSyncProcess process)
            {
                Failure = failure;
                Process = process;
            }

            public AzureADSyncFailure Failure { get; }

            public AzureADSyncProcess Process { get; }
        }
    }
}
