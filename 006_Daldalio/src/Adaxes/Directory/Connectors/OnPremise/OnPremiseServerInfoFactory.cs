/*
 * Keeps a process-wide cache of directory server information and of per-context information (query
 * policies and schema), held in two static dictionaries that every thread shares under their own
 * locks. Startup must run first: it builds the backend server's info and context, and registers
 * that one object under each configured directory id that answers or is the backend's own id.
 * Lookups resolve the identifier, consult the cache (a null entry means "down" and throws), and
 * otherwise read the rootDSE. They build AD server info with a managed domain's credentials, or
 * alias the backend entry when the server is the backend itself. A one-shot two-minute timer,
 * re-armed after each run, rebuilds changed or dead entries outside the lock, merges them back,
 * and reloads schemas whose modify timestamp advanced. Registering a managed domain evicts that
 * domain's entries and any context no other entry references.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Net;
using System.Runtime.InteropServices;
using System.Timers;
using Timer = System.Timers.Timer;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Directory.ServerInfo;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Strings = Daldalio.Adaxes.Resources.Strings;

namespace Daldalio.Adaxes.Directory.Connectors.OnPremise;
/// <summary>
/// All state is static; when both locks are held, servers is always taken before contexts.
/// </summary>
internal static class OnPremiseServerInfoFactory
{
    /// <summary>
    /// Interval in milliseconds, so two minutes; with AutoReset off and the handler re-enabling the
    /// timer, this is the gap between the end of one refresh and the start of the next.
    /// </summary>
    private const int RefreshStatusTime = 120000;

    /// <summary>
    /// One NtdsContextInfo object is shared by reference among all server infos of that context, so
    /// replacing its DirectorySchema updates every one of them; GetServerInfosForContext relies on
    /// that identity.
    /// </summary>
    private static readonly Dictionary<NtdsContextIdentifier, NtdsContextInfo> contexts =
        new Dictionary<NtdsContextIdentifier, NtdsContextInfo>();

    /// <summary>
    /// A null value marks a server as down, and lookups then throw instead of contacting it; one
    /// info object may sit under several keys, as with the backend aliases added by Startup.
    /// </summary>
    private static readonly Dictionary<NtdsDirectoryIdentifier, NtdsServerInfo> servers =
        new Dictionary<NtdsDirectoryIdentifier, NtdsServerInfo>(NtdsDirectoryIdentifierComparer.Instance);

    /// <summary>
    /// Set only after Startup completes without throwing, and cleared by Shutdown before the caches
    /// are emptied.
    /// </summary>
    private static bool isInitialized;
    /// <summary>
    /// The backend's context is never evicted by OnDomainRegistration, and UpdateVitality uses this
    /// id to reattach it when the backend info is rebuilt.
    /// </summary>
    private static NtdsContextIdentifier backendContextId;
    private static Timer? statusRefreshTimer;

    /// <summary>
    /// Does not resolve the port or contact the server: it throws only when this exact identifier
    /// is cached as down, and returns silently for unknown or live entries.
    /// </summary>
    public static void EnsureServerIsAlive(NtdsDirectoryIdentifier directoryId)
    {
        ArgumentNullException.ThrowIfNull(directoryId);

        _ = LookupServerInfoInCache(directoryId);
    }

    /// <summary>
    /// Pure cache read with no initialization check; returns null when no context with that forest
    /// name has been registered yet.
    /// </summary>
    public static NtdsContextInfo? LookupContextInfo(string forestName)
    {
        return LookupContextInfo(new NtdsContextIdentifier(forestName));
    }

    public static NtdsServerInfo? GetServerInfo(string identifier)
    {
        ExceptionHelper.ThrowIfNull(identifier, nameof(identifier));

        ThrowIfNotInitialized();

        return GetServerInfo(new NtdsDirectoryIdentifier(identifier));
    }

    /// <summary>
    /// Order matters: port resolution, then the cache (a hit returns, a down marker throws), then a
    /// live rootDSE read that decides between the AD path and the backend-alias path.
    /// </summary>
    public static NtdsServerInfo GetServerInfo(NtdsDirectoryIdentifier directoryId)
    {
        ArgumentNullException.ThrowIfNull(directoryId);

        ThrowIfNotInitialized();

        NtdsDirectoryIdentifier directoryIdentifier = DirectoryIdentifierPortResolver.Resolve(directoryId);

        NtdsServerInfo? info = LookupServerInfoInCache(directoryIdentifier);
        if (info != null)
        {
            return info;
        }

        NtdsRootDse rootDse;
        try
        {
            // A server-down COMException is recorded as a null entry before the rethrow, so the
            // next call fails fast from the cache until UpdateVitality sees the server again;
            // `throw;` keeps the original stack.
            rootDse = NtdsRootDse.GetRootDse(directoryIdentifier);
        }
        catch (COMException e)
        {
            if (IsServerDownException(e))
            {
                MarkServerAsDown(directoryIdentifier);
            }
            throw;
        }

        if (rootDse.ServerKind == NtdsServerKind.ActiveDirectory)
        {
            // AD servers are built with a managed domain's credentials and stored under the
            // resolved identifier.
            return CreateServerInfoForADServer(directoryIdentifier, rootDse, true);
        }

        // A non-AD server qualifies only when its rootDSE server name equals the backend's; it
        // then reuses the backend's cached info object instead of getting its own.
        if (BackendInfo.Instance.NtdsBasicInfo.ServerName.Equals(rootDse.ServerName, StringComparison.OrdinalIgnoreCase))
        {
            lock (servers)
            {
                // The alias is stored under the caller's identifier, and an existing entry is left
                // as is; the lookup that follows returns it, or throws if it is a down marker.
                if (!servers.ContainsKey(directoryId))
                {
                    servers[directoryId] = servers[BackendInfo.Instance.DirectoryIdentifier];
                }

                info = LookupServerInfoInCache(directoryId);
            }
        }
        else
        {
            throw new InvalidServerException(
                string.Format(
                    CultureInfo.InvariantCulture,
                    ServerInfoStrings.ErrorServerIsNeitherAdNorAdamTemplate,
                    directoryId));
        }

        return info;
    }

    /// <summary>
    /// Stores null rather than removing the key, so an unknown identifier also becomes a down entry
    /// that the refresh timer rechecks on every run.
    /// </summary>
    public static void MarkServerAsDown(NtdsDirectoryIdentifier identifier)
    {
        lock (servers)
        {
            servers[identifier] = null;
        }
    }

    /// <summary>
    /// Unlike GetServerInfo, this skips the server-kind check and the managed-domain credential
    /// choice, building with the given credential. CreateServerInfo calls it to obtain the base
    /// info behind a global-catalog identifier.
    /// </summary>
    internal static NtdsServerInfo PrivateGetServerInfo(NtdsDirectoryIdentifier directoryId, NetworkCredential? credential)
    {
        ThrowIfNotInitialized();

        NtdsDirectoryIdentifier directoryIdentifier = DirectoryIdentifierPortResolver.Resolve(directoryId);

        NtdsServerInfo? info = LookupServerInfoInCache(directoryIdentifier);
        if (info != null)
        {
            return info;
        }

        return CreateServerInfoAndAddToCache(directoryIdentifier, credential, true);
    }

    /// <summary>
    /// The backend lookup runs before the lock: if the backend is cached as down this throws and
    /// nothing is cleared, and if its key is absent the re-added entry is null, i.e. marked down.
    /// </summary>
    public static void ClearServerInfoCache()
    {
        NtdsDirectoryIdentifier backend = BackendInfo.Instance.DirectoryIdentifier;
        NtdsServerInfo? backendServerInfo = LookupServerInfoInCache(backend);
        lock (servers)
        {
            servers.Clear();
            servers.Add(backend, backendServerInfo);
        }
    }

    /// <summary>
    /// Throws on a second call; any failure inside the try is wrapped in InitializationException
    /// and leaves isInitialized false and no timer created.
    /// </summary>
    internal static void Startup()
    {
        if (isInitialized)
        {
            throw new InvalidOperationException(ConfigurationStrings.ErrorObjectIsAlreadyInitialized);
        }
        try
        {
            NtdsDirectoryIdentifier directoryId = BackendInfo.Instance.DirectoryIdentifier;

            // The backend is opened with no explicit credential, and this same object is later
            // stored under every accepted directory id.
            var backendServerInfo = new NtdsServerInfo(directoryId, null);

            var queryPolicies = new NtdsQueryPolicies(
                backendServerInfo.DirectoryIdentifier,
                backendServerInfo.Credential,
                backendServerInfo.RootDse);

            // Captured so the backend context can be found again after the backend info is rebuilt
            // or other contexts are evicted.
            backendContextId = backendServerInfo.RootDse.NtdsContextIdentifier;

            IDirectorySchema backendSchema = OnPremiseDirectorySchemaLoader.GetDirectorySchema(
                directoryId,
                null,
                backendServerInfo.RootDse,
                queryPolicies);

            var backendContextInfo = new NtdsContextInfo(backendContextId, queryPolicies, backendSchema);
            backendServerInfo.ContextInfo = backendContextInfo;

            contexts.Add(backendContextId, backendContextInfo);

            // Each configured id contacts its server once here; unreachable ids are left out of
            // the cache entirely rather than marked down, except the backend's own id, which is
            // always added.
            foreach (string identifier in BackendInfo.Instance.NtdsBasicInfo.GetDirectoryIds())
            {
                directoryId = new NtdsDirectoryIdentifier(identifier);
                if (IsServerAlive(directoryId) || directoryId.Equals(BackendInfo.Instance.DirectoryIdentifier))
                {
                    servers.Add(directoryId, backendServerInfo);
                }
            }
        }
        catch (Exception e)
        {
            throw new InitializationException(Strings.ErrorFailedToInitServerInfoFactory, e);
        }

        // Created only after the caches are populated, so a failed startup leaves no timer behind.
        statusRefreshTimer = new Timer(RefreshStatusTime);
        statusRefreshTimer.Elapsed += OnRefreshStatusElapsed;

        ManagedDomainServices.Registration += OnDomainRegistration;

        // Set before the timer starts because a refresh can reach PrivateGetServerInfo, which
        // checks this flag.
        isInitialized = true;

        // AutoReset is turned off right after enabling, well inside the two-minute interval, so
        // the timer fires once; the handler's finally block re-arms it, which keeps runs from
        // overlapping.
        statusRefreshTimer.Enabled = true;
        statusRefreshTimer.AutoReset = false;
    }

    /// <summary>
    /// Safe to call repeatedly: it returns at once when not initialized, otherwise detaches the
    /// event, stops the timer and empties both caches.
    /// </summary>
    internal static void Shutdown()
    {
        if (!isInitialized)
        {
            return;
        }

        ManagedDomainServices.Registration -= OnDomainRegistration;

        statusRefreshTimer!.Enabled = false;
        statusRefreshTimer.Close();

        isInitialized = false;

        lock (servers)
        {
            servers.Clear();
        }

        lock (contexts)
        {
            contexts.Clear();
        }
    }

    /// <summary>
    /// Rereads the rootDSE and reports a change in domain or forest functional level, DNS host
    /// name, or naming contexts (checked with AreEquivalent using case-insensitive ordinal
    /// comparison). Example: a newly added naming context returns true. A COMException also returns
    /// true, so an unreachable server gets rebuilt and thereby classified as down or failed.
    /// </summary>
    private static bool NeedReloadServerInfo(NtdsServerInfo oldServerInfo)
    {
        try
        {
            NtdsRootDse newRootDse = NtdsRootDse.GetRootDse(oldServerInfo.DirectoryIdentifier);

            if (newRootDse.DomainFunctionality != oldServerInfo.RootDse.DomainFunctionality)
            {
                return true;
            }

            if (newRootDse.ForestFunctionality != oldServerInfo.RootDse.ForestFunctionality)
            {
                return true;
            }

            if (newRootDse.DnsHostname != oldServerInfo.RootDse.DnsHostname)
            {
                return true;
            }

            var comparer = new CollectionEqualityComparer<string>(StringComparer.OrdinalIgnoreCase);
            return !comparer.AreEquivalent(oldServerInfo.RootDse.NamingContexts, newRootDse.NamingContexts);
        }
        catch (COMException)
        {
            return true;
        }
    }

    /// <summary>
    /// A vitality error is logged and skips the schema check for this run; the finally block
    /// re-arms the timer whatever happened, so one bad run does not stop later refreshes.
    /// </summary>
    private static void OnRefreshStatusElapsed(object sender, ElapsedEventArgs e)
    {
        try
        {
            UpdateVitality();
            UpdateSchema();
        }
        catch (Exception ex)
        {
            Logger.Log(1121, new LogMessageOptions { Exception = ex });
        }
        finally
        {
            ((Timer)sender).Enabled = true;
        }
    }

    /// <summary>
    /// Snapshots the cache under the lock, does all network work on the copy without holding it,
    /// then merges the results back. The backend's key must be present in the snapshot; Startup and
    /// ClearServerInfoCache keep it there.
    /// </summary>
    private static void UpdateVitality()
    {
        Dictionary<NtdsDirectoryIdentifier, NtdsServerInfo> localServers;
        lock (servers)
        {
            localServers = new Dictionary<NtdsDirectoryIdentifier, NtdsServerInfo>(servers, NtdsDirectoryIdentifierComparer.Instance);
        }

        NtdsServerInfo backendInfo = localServers[BackendInfo.Instance.DirectoryIdentifier];

        // A rebuilt backend info gets the existing backend context reattached instead of reloading
        // the schema; a DirectoryException leaves it null, marking the backend down.
        if (backendInfo == null || NeedReloadServerInfo(backendInfo))
        {
            try
            {
                backendInfo = new NtdsServerInfo(BackendInfo.Instance.DirectoryIdentifier, null);
                NtdsContextInfo? contextInfo = LookupContextInfo(backendContextId);
                backendInfo.ContextInfo = contextInfo;
            }
            catch (DirectoryException)
            {
                backendInfo = null;
            }
        }

        var failedServers = new List<NtdsDirectoryIdentifier>();
        // Iterates over a copy of the keys so snapshot values can be replaced inside the loop.
        var serversArray = new NtdsDirectoryIdentifier[localServers.Count];
        localServers.Keys.CopyTo(serversArray, 0);
        foreach (NtdsDirectoryIdentifier identifier in serversArray)
        {
            // Only the backend id gets backendInfo directly; other keys that alias the backend
            // object go through the checks below and, being non-AD, receive backendInfo at the
            // else branch.
            if (identifier.Equals(BackendInfo.Instance.DirectoryIdentifier))
            {
                localServers[identifier] = backendInfo;
                continue;
            }
            NtdsServerInfo info = localServers[identifier];
            // Live entries whose rootDSE is unchanged are kept as they are.
            if (info == null || NeedReloadServerInfo(info))
            {
                NtdsRootDse newRootDse;
                try
                {
                    newRootDse = NtdsRootDse.GetRootDse(identifier);
                }
                catch (COMException ce)
                {
                    // Server-down codes become null markers and stay in the cache; any other
                    // COMException puts the id on the list of entries to drop.
                    if (IsServerDownException(ce))
                    {
                        localServers[identifier] = null;
                    }
                    else
                    {
                        failedServers.Add(identifier);
                    }

                    continue;
                }

                if (newRootDse.ServerKind == NtdsServerKind.ActiveDirectory)
                {
                    try
                    {
                        // Built with addToCache false, so the result lands only in the snapshot
                        // and reaches the cache in the merge; no operating managed domain
                        // (InvalidDomainException) means the entry is dropped.
                        info = CreateServerInfoForADServer(identifier, newRootDse, false);
                        localServers[identifier] = info;
                    }
                    catch (InvalidDomainException)
                    {
                        failedServers.Add(identifier);
                    }
                    catch (COMException ce2)
                    {
                        if (IsServerDownException(ce2))
                        {
                            localServers[identifier] = null;
                        }
                        else
                        {
                            failedServers.Add(identifier);
                        }
                    }
                }
                else
                {
                    // A non-AD server is treated as the backend, and gets null if the backend is
                    // down.
                    localServers[identifier] = backendInfo;
                }
            }
        }

        // Keys removed meanwhile, for example by OnDomainRegistration, are not written back, and
        // keys added by other threads during the refresh keep their values.
        lock (servers)
        {
            // Remove servers whose refresh failed
            foreach (NtdsDirectoryIdentifier identifier in failedServers)
            {
                servers.Remove(identifier);
            }

            // Now update vitality of only those servers that weren't removed during local refresh
            foreach (KeyValuePair<NtdsDirectoryIdentifier, NtdsServerInfo> pair in localServers)
            {
                if (servers.ContainsKey(pair.Key))
                {
                    servers[pair.Key] = pair.Value;
                }
            }
        }
    }

    /// <summary>
    /// Both checks run before the test, so neither is skipped when the other reports a change, and
    /// at most one service schema update is queued; an InvalidOperationException from queuing is
    /// ignored.
    /// </summary>
    private static void UpdateSchema()
    {
        bool updateBackend = UpdateBackendSchema();
        bool updateService = UpdateSchemas();

        if (updateBackend || updateService)
        {
            try
            {
                ServiceDirectorySchemaProvider.QueueSchemaUpdate();
            }
            catch (InvalidOperationException)
            {
            }
        }
    }

    /// <summary>
    /// Returns false when the backend is cached as down. A strictly newer modify timestamp logs
    /// both dates, reloads the schema and assigns it to the backend's shared context. Errors here
    /// propagate to the timer handler, which logs them, and UpdateSchemas is skipped for that run.
    /// </summary>
    private static bool UpdateBackendSchema()
    {
        NtdsServerInfo? backend;
        lock (servers)
        {
            backend = servers[BackendInfo.Instance.DirectoryIdentifier];
        }

        if (backend == null)
        {
            return false;
        }

        DateTime oldDate = backend.DirectorySchema.ModifyTimestamp;
        DateTime newDate = OnPremiseDirectorySchemaLoader.FetchModifyTimestamp(backend);
        if (newDate > oldDate)
        {
            Logger.Log(
                2313,
                newDate,
                oldDate,
                null);

            DirectorySchema newBackendSchema = OnPremiseDirectorySchemaLoader.GetDirectorySchema(
                backend.DirectoryIdentifier,
                backend.Credential,
                backend.RootDse,
                backend.QueryPolicies);

            backend.ContextInfo!.DirectorySchema = newBackendSchema;
            return true;

        }
        return false;
    }

    /// <summary>
    /// Contexts are copied under the lock and checked without it. For each context, AD servers are
    /// tried in SortServerInfos order until one check completes. Example: if the first server
    /// throws, the second is tried; if the second reports no change, the loop stops with updated
    /// unchanged.
    /// </summary>
    private static bool UpdateSchemas()
    {
        NtdsContextInfo[] contextInfos;
        lock (contexts)
        {
            contextInfos = new NtdsContextInfo[contexts.Count];
            contexts.Values.CopyTo(contextInfos, 0);
        }

        var updated = false;

        foreach (NtdsContextInfo contextInfo in contextInfos)
        {
            NtdsServerInfo[] serverInfos = GetServerInfosForContext(contextInfo);
            bool updateSchemaSuccessful = false;

            foreach (NtdsServerInfo serverInfo in serverInfos)
            {
                if (serverInfo.RootDse.ServerKind == NtdsServerKind.ActiveDirectory)
                {
                    if (UpdateSchema(serverInfo, ref updateSchemaSuccessful))
                    {
                        if (updateSchemaSuccessful == false)
                        {
                            break;
                        }
                        updated = true;
                        break;
                    }
                }
            }
        }
        return updated;
    }

    /// <summary>
    /// Returns false only when the check throws (the error is logged with the server's identifier),
    /// and true when it completed; the ref flag is only ever set to true, when a newer schema was
    /// loaded into the shared context.
    /// </summary>
    private static bool UpdateSchema(NtdsServerInfo info, ref bool haveBeenUpdated)
    {
        try
        {
            DateTime oldDate = info.DirectorySchema.ModifyTimestamp;
            DateTime newDate = OnPremiseDirectorySchemaLoader.FetchModifyTimestamp(info);

            if (newDate > oldDate)
            {
                Logger.Log(
                    2314,
                    [info.RootDse.NtdsContextIdentifier, oldDate, newDate]);

                info.ContextInfo!.DirectorySchema = OnPremiseDirectorySchemaLoader.GetDirectorySchema(
                    info.DirectoryIdentifier,
                    info.Credential,
                    info.RootDse,
                    info.QueryPolicies);
                haveBeenUpdated = true;
            }
        }
        catch (Exception e)
        {
            Logger.Log(1120, info.DirectoryIdentifier, new LogMessageOptions { Exception = e });
            return false;
        }

        return true;
    }

    /// <summary>
    /// Picks live entries that reference this exact context object and are not on a global-catalog
    /// port; an info cached under several keys appears once per key.
    /// </summary>
    private static NtdsServerInfo[] GetServerInfosForContext(NtdsContextInfo context)
    {
        List<NtdsServerInfo> infos;
        lock (servers)
        {
            infos = new List<NtdsServerInfo>(servers.Count);
            foreach (NtdsServerInfo info in servers.Values)
            {
                if (info != null && ReferenceEquals(context, info.ContextInfo) && !info.DirectoryIdentifier.HasGlobalCatalogPort)
                {
                    infos.Add(info);
                }
            }
        }

        return SortServerInfos(infos);
    }

    /// <summary>
    /// Builds a fresh info and attaches an existing context when one is registered for its rootDSE
    /// context id; otherwise it creates one or borrows it from the base server.
    /// </summary>
    private static NtdsServerInfo CreateServerInfo(NtdsDirectoryIdentifier identifier, NetworkCredential? credential)
    {
        var info = new NtdsServerInfo(identifier, credential);
        NtdsContextIdentifier contextId = info.RootDse.NtdsContextIdentifier;
        NtdsContextInfo? contextInfo = LookupContextInfo(contextId);
        if (contextInfo == null)
        {
            if (identifier.HasGlobalCatalogPort)
            {
                // Force base server info to be created and stored in servers collection. 
                // Otherwise GC service could become the only server with context info.
                var serverInfo = PrivateGetServerInfo(identifier.CreateNormalizedCopy(), credential);
                contextInfo = serverInfo.ContextInfo;
            }
            else
            {
                // Only the new query policies are kept from newContextInfo: they are merged with
                // the backend's before the context is registered. The backend must be cached live
                // here, or the lookup throws.
                var queryPolicies = new NtdsQueryPolicies(info.DirectoryIdentifier, info.Credential, info.RootDse);
                IDirectorySchema schema = OnPremiseDirectorySchemaLoader.GetDirectorySchema(info.DirectoryIdentifier, info.Credential, info.RootDse, queryPolicies);
                NtdsContextInfo newContextInfo = new NtdsContextInfo(contextId, queryPolicies, schema);

                NtdsServerInfo backendServerInfo = LookupServerInfoInCache(BackendInfo.Instance.DirectoryIdentifier)!;
                // Merge newly created QueryPolicies object with the object loaded from backend.
                // Thus combining the best of all worlds and avoiding inconsistencies between Backend and Remote directory.
                NtdsQueryPolicies mergedQueryPolicies = NtdsQueryPolicies.Merge(newContextInfo.QueryPolicies, backendServerInfo.QueryPolicies);
                var mergedContextInfo = new NtdsContextInfo(contextId, mergedQueryPolicies, schema);

                lock (contexts)
                {
                    // Another thread may have registered the same context during the slow schema
                    // load; the first registration wins and this one's schema and policies are
                    // discarded.
                    if (contexts.ContainsKey(contextId) == false)
                    {
                        contexts.Add(contextId, mergedContextInfo);
                        contextInfo = mergedContextInfo;
                    }
                    else
                    {
                        contextInfo = contexts[contextId];
                    }
                }
            }
        }
        info.ContextInfo = contextInfo;
        return info;
    }

    /// <summary>
    /// DirectoryException is rewrapped as DirectoryComException carrying the server name. Only when
    /// caching is a server-down error recorded as a null entry. When caching, the first writer
    /// wins: if the key is already present, its cached value is returned and the new info is
    /// dropped.
    /// </summary>
    private static NtdsServerInfo CreateServerInfoAndAddToCache(NtdsDirectoryIdentifier identifier, NetworkCredential? credential, bool addToCache)
    {
        NtdsServerInfo info;

        try
        {
            info = CreateServerInfo(identifier, credential);
        }
        catch (DirectoryException de)
        {
            DirectoryComException ce = new DirectoryErrorExceptionBuilder(de, identifier.Server).CreateException();

            if (addToCache && IsServerDownException(ce))
            {
                MarkServerAsDown(identifier);
            }
            throw ce;
        }

        if (addToCache)
        {
            lock (servers)
            {
                if (servers.ContainsKey(identifier) == false)
                {
                    servers.Add(identifier, info);
                }
                else
                {
                    info = servers[identifier];
                }
            }
        }
        return info;
    }

    /// <summary>
    /// Credentials come first from the server's own managed domain, if it is operating. For a
    /// global-catalog identifier they may then come from the first operating domain of its managed
    /// forest. Otherwise a known domain's status check runs first and may throw its own error, and
    /// InvalidDomainException with an inactive status follows.
    /// </summary>
    private static NtdsServerInfo CreateServerInfoForADServer(NtdsDirectoryIdentifier identifier, NtdsRootDse rootDse, bool addToCache)
    {
        // First try to construct Server Info with credentials that match server's domain
        if (ManagedDomainServices.TryGetManagedDomain(rootDse.DomainName, out ManagedDomain? domain) && domain.Status.IsOperating)
        {
            return CreateServerInfoAndAddToCache(identifier, ((OnPremiseManagedDomain)domain).NetworkCredential, addToCache);
        }

        // Otherwise try to construct Server Info with credentials that match any other domain of the server's forest
        if (identifier.HasGlobalCatalogPort
            && rootDse.ServerKind == NtdsServerKind.ActiveDirectory
            && ManagedDomainServices.TryGetManagedForest(Transform.ExtractDomainNameFromDN(new DN(rootDse.RootDomainNamingContext)), out ManagedForest? forest))
        {
            foreach (ManagedDomain managedDomain in forest.ManagedDomains)
            {
                if (managedDomain.Status.IsOperating)
                {
                    return CreateServerInfoAndAddToCache(identifier, ((OnPremiseManagedDomain)managedDomain).NetworkCredential, addToCache);
                }
            }
        }

        domain?.Status.EnsureOperating();
        throw new InvalidDomainException(rootDse.DomainName, ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE);
    }

    /// <summary>
    /// Only these two Win32 codes, as HRESULTs, count as "server down" and produce a null cache
    /// entry; every other COMException is treated as a failed refresh.
    /// </summary>
    private static bool IsServerDownException(COMException e)
    {
        return e.ErrorCode == ComHresult.FromWin32(8207) || e.ErrorCode == ComHresult.FromWin32(8250);
    }

    /// <summary>
    /// Any COMException from the rootDSE read means not alive; other exception types propagate.
    /// </summary>
    private static bool IsServerAlive(NtdsDirectoryIdentifier directoryId)
    {
        try
        {
            _ = NtdsRootDse.GetRootDse(directoryId);
            return true;
        }
        catch (COMException)
        {
            return false;
        }
    }

    private static NtdsContextInfo? LookupContextInfo(NtdsContextIdentifier contextId)
    {
        lock (contexts)
        {
            if (contexts.TryGetValue(contextId, out NtdsContextInfo? info))
            {
                return info;
            }
            return null;
        }
    }

    /// <summary>
    /// Three outcomes: absent gives null, a down marker throws DirectoryComException with code 8250
    /// (one of the codes IsServerDownException matches), and a live entry is returned.
    /// </summary>
    private static NtdsServerInfo? LookupServerInfoInCache(NtdsDirectoryIdentifier directoryId)
    {
        lock (servers)
        {
            if (servers.TryGetValue(directoryId, out NtdsServerInfo? info))
            {
                if (info == null)
                {
                    throw new DirectoryComException(
                        ExceptionHelper.FormatMessage(Strings.ServerIsDownTemplate, directoryId.Server),
                        ComHresult.FromWin32(8250));
                }
                return info;
            }
            return null;
        }
    }

    private static void ThrowIfNotInitialized()
    {
        if (!isInitialized)
        {
            throw new InvalidOperationException(Strings.ErrorObjectIsNotInitialized);
        }
    }

    /// <summary>
    /// Groups servers into three categories, keeping input order within each. The first server
    /// whose name equals its forest name goes first, then servers named like their domain, then the
    /// rest. Example: [nested X, forest-named F, domain-named D] gives [F, D, X]. A second
    /// forest-named server falls through to the domain check, which it passes when the forest and
    /// domain names match. Each item lands in exactly one category, so the result array is filled
    /// completely.
    /// </summary>
    private static NtdsServerInfo[] SortServerInfos(IList<NtdsServerInfo> serverInfos)
    {
        if (serverInfos.IsNullOrEmpty())
        {
            return [];
        }

        NtdsServerInfo? rootServerInfo = null;

        // NOTE: Strictly speaking, these lists are not sorted among themselves. They just fall
        // into one of three possible categories - server info for a root server, for a 
        // "direct domain child", or for nesting domain child server.
        var directDomainChildServerInfos = new List<NtdsServerInfo>(serverInfos.Count);
        var nestedDomainChildServeInfos = new List<NtdsServerInfo>(serverInfos.Count);

        foreach (NtdsServerInfo currInfo in serverInfos)
        {
            string directoryServerName = currInfo.DirectoryIdentifier.ServerWithoutPort;
            if (StringComparer.OrdinalIgnoreCase.Equals(directoryServerName, currInfo.ForestName))
            {
                if (rootServerInfo == null)
                {
                    rootServerInfo = currInfo;
                    continue;
                }
            }

            if (StringComparer.OrdinalIgnoreCase.Equals(directoryServerName, currInfo.DomainName))
            {
                directDomainChildServerInfos.Add(currInfo);
                continue;
            }

            nestedDomainChildServeInfos.Add(currInfo);
        }

        var sortedServerInfos = new NtdsServerInfo[serverInfos.Count];
        var index = 0;

        if (rootServerInfo != null)
        {
            sortedServerInfos[index] = rootServerInfo;
            index++;
        }

        if (directDomainChildServerInfos.IsNullOrEmpty() == false)
        {
            directDomainChildServerInfos.CopyTo(sortedServerInfos, index);
            index += directDomainChildServerInfos.Count;
        }

        if (nestedDomainChildServeInfos.IsNullOrEmpty() == false)
        {
            nestedDomainChildServeInfos.CopyTo(sortedServerInfos, index);
        }

        return sortedServerInfos;
    }

    /// <summary>
    /// Evicts live AD entries whose domain matches the newly registered one, so the next lookup
    /// rebuilds them through CreateServerInfoForADServer, where credentials are chosen; down
    /// markers stay. Contexts that no remaining live entry references are then dropped, except the
    /// backend's. Locking servers before contexts matches the rest of the class.
    /// </summary>
    private static void OnDomainRegistration(object? sender, ManagedDomainRegistrationEventArgs arguments)
    {
        ManagedDomain domain = arguments.ManagedDomain;

        lock (servers)
        {
            var serversToRemove = new List<NtdsDirectoryIdentifier>();
            foreach (KeyValuePair<NtdsDirectoryIdentifier, NtdsServerInfo> pair in servers)
            {
                if (pair.Value != null)
                {
                    NtdsRootDse rootDse = pair.Value.RootDse;
                    if (rootDse.ServerKind == NtdsServerKind.ActiveDirectory
                        && StringComparer.OrdinalIgnoreCase.Equals(rootDse.DomainName, domain.Name))
                    {
                        serversToRemove.Add(pair.Key);
                    }
                }
            }

            foreach (NtdsDirectoryIdentifier serverId in serversToRemove)
            {
                _ = servers.Remove(serverId);
            }

            lock (contexts)
            {
                var contextsToRemove = new List<NtdsContextIdentifier>();
                foreach (KeyValuePair<NtdsContextIdentifier, NtdsContextInfo> pair in contexts)
                {
                    if (backendContextId.Equals(pair.Key) == false)
                    {
                        var contextHaveReferences = false;
                        foreach (KeyValuePair<NtdsDirectoryIdentifier, NtdsServerInfo> pair2 in servers)
                        {
                            if (pair2.Value != null && pair.Key.Equals(pair2.Value.ContextInfo!.ContextId))
                            {
                                contextHaveReferences = true;
                                break;
                            }
                        }

                        if (contextHaveReferences == false)
                        {
                            contextsToRemove.Add(pair.Key);
                        }
                    }
                }

                foreach (NtdsContextIdentifier contextId in contextsToRemove)
                {
                    _ = contexts.Remove(contextId);
                }
            }
        }
    }
}
