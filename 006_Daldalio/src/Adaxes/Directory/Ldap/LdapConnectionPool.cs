namespace Daldalio.Adaxes.Directory.Ldap;

using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Globalization;
using System.Net;
using System.Threading;
using Backend;
using Configuration;
using Resources;
using ServerInfo;
using Interop.Adsi;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;

/// <summary>
/// Implements a parallel connection pool for LDAP connections.
/// </summary>
/// <remarks>
/// The pool is parallel in the sense that its code is thread-safe, fine-grained
/// locking is used and long-running operations such as blocking network I/O are
/// excluded from synchronized regions. The thread-safety mentioned here is about
/// the pool's code only, not about the returned pooled connections.
/// </remarks>
internal sealed class LdapConnectionPool : IDisposable
{
    #region Public interface

    /// <summary>
    /// Gets the default global instance of a connection pool which is used
    /// to create all ICS connections.
    /// </summary>
    public static LdapConnectionPool Instance { get; } = CreateDefaultPool();

    /// <summary>
    /// Gets a connection from the pool.
    /// </summary>
    /// <param name="directoryId">Specifies the directory that must be connected.</param>
    /// <param name="authOptions">Specifies the authentication options.</param>
    /// <param name="clientName">Specifies the client name.</param>
    /// <returns>An LDAP connection object.</returns>
    /// <remarks>
    /// The returned object can be considered as a LdapConnection object provided by the
    /// System.DirectoryServices.Protocols namespace.
    /// </remarks>
    public ILdapConnection GetConnection(NtdsDirectoryIdentifier directoryId, ADS_AUTHENTICATION_ENUM authOptions, string clientName)
    {
        EnsureNotDisposed();

        if (directoryId == null)
            throw new ArgumentNullException(nameof(directoryId));

        var server = directoryId.Server;

        // When the caller did not ask for SSL, a secure port in the identifier still switches SSL
        // on. Otherwise the traffic is encrypted with sign-and-seal when encryptTraffic is set.
        if ((authOptions & ADS_AUTHENTICATION_ENUM.ADS_USE_SSL) == 0)
        {
            if (directoryId.HasSecurePort)
            {
                authOptions |= ADS_AUTHENTICATION_ENUM.ADS_USE_SSL;
            }
            else
            {
                if (encryptTraffic)
                    authOptions |= ADS_AUTHENTICATION_ENUM.ADS_USE_ENCRYPTION | ADS_AUTHENTICATION_ENUM.ADS_USE_SEALING | ADS_AUTHENTICATION_ENUM.ADS_USE_SIGNING;

                if (directoryId.HasStandardPort)
                {
                    // The standard port is removed so that "dc" and "dc:389" map to the same
                    // host/port item and share connections.
                    server = directoryId.ServerWithoutPort;
                    directoryId = new NtdsDirectoryIdentifier(server);
                }
            }
        }
        else
        {
            // With SSL, plain LDAP addresses are moved to 636, the LDAPS port, and the global
            // catalog port is moved to 3269, its SSL counterpart. For example, "dc:389" becomes
            // "dc:636". Any other explicit port is left unchanged.
            if (directoryId.HasNoPort)
            {
                server = string.Concat(server, ":", 636);
                directoryId = new NtdsDirectoryIdentifier(server);
            }
            else if (directoryId.HasStandardPort)
            {
                server = string.Concat(directoryId.ServerWithoutPort, ":", 636);
                directoryId = new NtdsDirectoryIdentifier(server);
            }
            else if (directoryId.HasGlobalCatalogPort && !directoryId.HasSecurePort)
            {
                server = string.Concat(directoryId.ServerWithoutPort, ":", 3269);
                directoryId = new NtdsDirectoryIdentifier(server);
            }
        }

        return new PooledLdapConnection(this, directoryId, authOptions, clientName);
    }

    /// <summary>
    /// Pins the connection in the pool.
    /// </summary>
    /// <param name="connection">Specifies the connection.</param>
    /// <returns>Pin cookie.</returns>
    /// <remarks>
    /// After a connection has been pinned using this method, it can be retrieved
    /// later in a stateless manner using the cookie. The connection will remain
    /// in the pool until UnpinConnection is called.
    /// </remarks>
    public string PinConnection(ILdapConnection connection)
    {
        var pooledConnection = (PooledLdapConnection)connection;
        // The "N" format gives 32 hex digits with no hyphens.
        var cookie = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);

        // Generate a new cookie until it is unique
        lock (pinnedConnections)
        {
            // The loop repeats only on a GUID collision, so it normally runs zero times.
            while (pinnedConnections.ContainsKey(cookie))
            {
                cookie = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
            }

            var info = new PinnedConnectionInfo(pooledConnection.PoolItem, pooledConnection.ClientName);
            pinnedConnections.Add(cookie, info);
        }

        // The counter is incremented after the lock is released. For a moment the cookie is in the
        // map while the item still shows one pin fewer.
        pooledConnection.PoolItem.IncreasePinConnectionCounter();

        return cookie;
    }

    /// <summary>
    /// Gets the pinned connection using the specified pin cookie.
    /// </summary>
    /// <param name="cookie">Pin cookie.</param>
    /// <returns>Pinned connection.</returns>
    /// <remarks>
    /// This method can be called any number of times.
    /// </remarks>
    public ILdapConnection GetPinnedConnection(string cookie)
    {
        PinnedConnectionInfo info;

        lock (pinnedConnections)
        {
            // A cookie that is unknown or already unpinned throws an exception here.
            // UnpinConnection, by contrast, ignores it.
            if (!pinnedConnections.TryGetValue(cookie, out info))
                throw new ArgumentException(Strings.ErrorInvalidPinnedConnectionCookie);
        }

        return new PooledLdapConnection(this, info.PoolItem, info.ClientName);
    }

    /// <summary>
    /// Unpins the connection using the specified pin cookie.
    /// </summary>
    /// <param name="cookie">Pin cookie.</param>
    public void UnpinConnection(string cookie)
    {
        PinnedConnectionInfo info;

        lock (pinnedConnections)
        {
            if (!pinnedConnections.TryGetValue(cookie, out info))
                return;
            pinnedConnections.Remove(cookie);
        }

        // Once the last pin is removed, an idle item becomes eligible for the lifetime or unbound
        // purge straight away.
        info.PoolItem.DecrementPinConnectionCounter();
        info.PoolItem.ParentHostPortItem.RemoveUnusedPoolItems(info.PoolItem.AuthOptions);
    }

    /// <summary>
    /// Unbinds all host/port items in the pool while preserving the connections.
    /// </summary>
    /// <remarks>
    /// The host/port items will be resolved again, that is,
    /// the directory configuration settings will be requested again.
    /// </remarks>
    public void UnbindAllHostPortItems()
    {
        lock (hostPortMap)
        {
            // The values are copied because Unbound removes entries from hostPortMap while the
            // loop runs. The lock is re-entrant, so the nested lock taken in RemoveHostPortItem
            // does not deadlock.
            foreach (var hostPortItem in new List<HostPortItem>(hostPortMap.Values))
                hostPortItem.Unbound();
        }
    }

    /// <summary>
    /// Retrieves the preferred directory identifier for the specified directory
    /// using its directory identifier.
    /// </summary>
    /// <param name="directoryId">Directory identifier of some domain controller.</param>
    /// <returns>The preferred directory identifier for the specified directory.</returns>
    public NtdsDirectoryIdentifier GetPreferredDirectoryId(NtdsDirectoryIdentifier directoryId)
    {
        if (directoryId == null)
            throw new ArgumentNullException(nameof(directoryId));

        // The preferred identifier comes from the cached host/port item. It is created, and
        // therefore resolved, on first use, and later calls return the cached value.
        return GetHostPortItem(directoryId).ResolvedDirectoryIdentifier;
    }

    #endregion

    #region Private definitions

    private static LdapConnectionPool CreateDefaultPool()
    {
        var settings = new LdapConnectionPoolSettings
        {
            ItemPoolMinSize = LdapConfig.Instance.ConnectionPool.MinSize,
            ItemPoolMaxSize = LdapConfig.Instance.ConnectionPool.MaxSize,
            BackendItemPoolMaxSize = LdapConfig.Instance.ConnectionPool.BackendMaxSize,
            ConnectionLifetime = LdapConfig.Instance.ConnectionPool.Lifetime,
            AcquireRetries = LdapConfig.Instance.ConnectionPool.AcquireRetries,
            AcquireTimeout = LdapConfig.Instance.ConnectionPool.AcquireTimeout,
            EncryptTraffic = LdapConfig.Instance.EncryptTraffic,
            UpdateResolvedServerCacheInterval = TimeSpan.FromHours(3),
            UpdateResolvedServerConnectionIdleThreshold = TimeSpan.FromSeconds(10),
            DirectoryIdResolver = new DirectoryIdentifierResolver(ManagedDomainConfigurationSettings.Instance),
            ConnectionFactory = new LdapConnectionFactory(),
            CredentialsProvider = new CredentialsProvider(),
        };

        var pool = new LdapConnectionPool(settings);

        return pool;
    }

    internal class LdapConnectionFactory : ILdapConnectionFactory
    {
        public ILdapConnection CreateConnection(LdapDirectoryIdentifier identifier, NetworkCredential credential)
        {
            return new LdapConnectionImpl(identifier, credential);
        }
    }

    private class CredentialsProvider : ICredentialsProvider
    {
        public NetworkCredential GetCredential(NtdsDirectoryIdentifier directoryId)
        {
            if (directoryId == null)
                throw new ArgumentNullException(nameof(directoryId));

            return OnPremiseServerInfoFactory.GetServerInfo(directoryId).Credential;
        }
    }

    public LdapConnectionPool(LdapConnectionPoolSettings settings)
    {
        // A minimum size of 1 or more keeps at least one warm connection per auth option list
        // during lifetime purges.
        if (settings.ItemPoolMinSize < 1)
            throw new ArgumentOutOfRangeException("settings.ItemPoolMinSize");

        if (settings.ItemPoolMaxSize < settings.ItemPoolMinSize)
            throw new ArgumentOutOfRangeException("settings.ItemPoolMaxSize");

        if (settings.AcquireRetries < 1)
            throw new ArgumentOutOfRangeException("settings.AcquireRetries");

        if (settings.ConnectionFactory == null)
            throw new ArgumentNullException("settings.ConnectionFactory");

        if (settings.DirectoryIdResolver == null)
            throw new ArgumentNullException("settings.DirectoryIdResolver");

        if (settings.CredentialsProvider == null)
            throw new ArgumentNullException("settings.CredentialsProvider");

        itemPoolMaxSize = settings.ItemPoolMaxSize;
        itemPoolMinSize = settings.ItemPoolMinSize;
        backendItemPoolMaxSize = settings.BackendItemPoolMaxSize;
        connectionLifetime = settings.ConnectionLifetime;
        acquireRetries = settings.AcquireRetries;
        acquireTimeout = settings.AcquireTimeout;
        encryptTraffic = settings.EncryptTraffic;
        directoryIdResolver = settings.DirectoryIdResolver;
        connectionFactory = settings.ConnectionFactory;
        credentialsProvider = settings.CredentialsProvider;
        updateResolvedServerConnectionIdleThreshold = settings.UpdateResolvedServerConnectionIdleThreshold;
        // The interval is used both as the first delay and as the period. The timer keeps the pool
        // alive until Dispose.
        updateResolvedServerCacheTimer = new Timer(UpdateResolvedServerCacheCallback, null, settings.UpdateResolvedServerCacheInterval, settings.UpdateResolvedServerCacheInterval);

        // Registering a managed domain changes which server the resolver returns, so all host/port
        // items are unbound.
        ManagedDomainServices.Registration += ManagedDomain_RegistrationComplete;
    }

    // Disposes the pool
    public void Dispose()
    {
        // Interlocked.Exchange makes only the first Dispose call do the teardown, even when calls
        // run at the same time.
        if (Interlocked.Exchange(ref disposed, disposedState) == disposedState)
            return;

        ManagedDomainServices.Registration -= ManagedDomain_RegistrationComplete;

        updateResolvedServerCacheTimer.Dispose();
        // Existing items are unbound but not closed. Connections still in use stay valid until
        // their owners release them.
        UnbindAllHostPortItems();
    }

    // Ensure that we only dispose managed resources once.
    // We don't have unmanaged resources as of today;
    // however, if we will need one, we can easily introduce
    // the dispose pattern skeleton here.
    private int disposed;
    private const int disposedState = 1;

    // Abstract method calls can't be used during the construction,
    // so we have to use a factory interface instead.
    private readonly ILdapConnectionFactory connectionFactory;

    // We need an interface here too for the same reason.
    private readonly IDirectoryIdentifierResolver directoryIdResolver;

    // Credentials provider.
    private readonly ICredentialsProvider credentialsProvider;

    // Checks if the pool has been disposed and throws an exception if it has been
    private void EnsureNotDisposed()
    {
        // This check is a plain read without a barrier. A call that races with Dispose may still
        // get through.
        if (disposed == disposedState)
            throw new ObjectDisposedException(GetType().FullName);
    }

    private PoolItem AcquirePoolItemForConnection(PooledLdapConnection connection)
    {
        // This is a two-level retry. The outer loop starts again with a fresh host/port item when
        // the current one is unbound. The inner loop waits for a free slot. In the worst case
        // there are acquireRetries squared attempts and nearly as many sleeps of acquireTimeout;
        // for example, 3 retries and 1 second give up to 9 attempts and about 8 seconds.
        for (var retries = 0; retries < acquireRetries; retries++)
        {
            try
            {
                var hostPortItem = GetHostPortItem(connection.DirectoryId);

                for (var hostPortRetries = 0; hostPortRetries < acquireRetries; hostPortRetries++)
                {
                    // Only the last attempt against a given host/port item throws
                    // LdapConnectionPoolFullException. That exception is not caught here, so it
                    // ends the whole acquisition.
                    var throwFullPoolException = hostPortRetries == acquireRetries - 1;
                    var poolItem = hostPortItem.AcquirePoolItemForConnection(connection, throwFullPoolException);

                    if (poolItem != null)
                    {
                        return poolItem;
                    }

                    Thread.Sleep(acquireTimeout);
                }
            }
            catch (PoolItemUnboundException)
            {
                // Retry
            }
        }

        var errorMessage = string.Format(CultureInfo.CurrentCulture, Strings.ErrorConnectTemplate, connection.DirectoryId.Server);
        // 52 is the LDAP result code for "unavailable". Callers see it as a failure to connect,
        // not as a pool error.
        throw new LdapException(52, errorMessage);
    }

    private HostPortItem GetHostPortItem(NtdsDirectoryIdentifier directoryId)
    {
        HostPortItem hostPortItem;

        lock (hostPortMap)
        {
            if (hostPortMap.TryGetValue(directoryId, out hostPortItem))
                return hostPortItem;
        }

        // We must not retrieve the resolved directory identifier here inside a lock region
        // because connection to a domain controller is going on
        hostPortItem = new HostPortItem(directoryId, this);

        lock (hostPortMap)
        {
            if (!hostPortMap.ContainsKey(directoryId))
            {
                hostPortMap.Add(directoryId, hostPortItem);
            }
            else
            {
                // It could be inserted on some other thread in the meanwhile
                // We reference the instance in the map in order not to invalidate
                // connections which have been created in between
                hostPortItem = hostPortMap[directoryId];
            }
        }

        return hostPortItem;
    }

    private void RemoveHostPortItem(HostPortItem hostPortItem)
    {
        // Remove it only if it has not been replaced yet
        lock (hostPortMap)
        {
            HostPortItem existingItem;
            // Identity comparison matters here. A stale item that was already replaced must not
            // remove its successor from the map.
            if (hostPortMap.TryGetValue(hostPortItem.OriginalDirectoryId, out existingItem))
            {
                if (existingItem == hostPortItem)
                {
                    hostPortMap.Remove(hostPortItem.OriginalDirectoryId);
                }
            }
        }
    }

    private void UpdateResolvedServerCacheCallback(object state)
    {
        try
        {
            Dictionary<NtdsDirectoryIdentifier, HostPortItem> thisHostPortMap;

            lock (hostPortMap)
            {
                // The map is copied with the same comparer, so identifiers the pool treats as
                // equal stay collapsed. Resolution then runs on the copy without the lock.
                thisHostPortMap = new Dictionary<NtdsDirectoryIdentifier, HostPortItem>(hostPortMap, NtdsDirectoryIdentifierComparer.Instance);
            }

            var hostsToBeUnbound = new Dictionary<NtdsDirectoryIdentifier, NtdsDirectoryIdentifier>(NtdsDirectoryIdentifierComparer.Instance);

            foreach (var pair in thisHostPortMap)
            {
                NtdsDirectoryIdentifier newlyResolvedDirectoryIdentifier;

                try
                {
                    newlyResolvedDirectoryIdentifier = directoryIdResolver.ResolveDirectoryIdentifier(pair.Value.OriginalDirectoryId);
                }
                catch (Exception)
                {
                    // Typically, the error means that it is not available yet. There is
                    // no sense in unbinding the host/port item
                    continue;
                }

                if (!newlyResolvedDirectoryIdentifier.Equals(pair.Value.ResolvedDirectoryIdentifier))
                {
                    hostsToBeUnbound[pair.Value.OriginalDirectoryId] = newlyResolvedDirectoryIdentifier;
                }
            }

            // It usually takes some seconds to synchronize changes made via network API
            // (that's how we often get self-calls to the same directory) so we should
            // not unbind the pool item until it is idle for some period of time
            // (UpdateResolvedServerConnectionIdleThreshold).
            lock (hostPortMap)
            {
                foreach (var pair in hostsToBeUnbound)
                {
                    HostPortItem hostPortItem;
                    if (hostPortMap.TryGetValue(pair.Key, out hostPortItem))
                    {
                        // The resolved identifier is checked again under the lock, because the
                        // entry may have been replaced by an up-to-date item since the snapshot.
                        if (!hostPortItem.ResolvedDirectoryIdentifier.Equals(pair.Value))
                        {
                            hostPortItem.UnboundIfAllItemsIdle(updateResolvedServerConnectionIdleThreshold);
                        }
                    }
                }
            }
        }
        catch (Exception exc)
        {
            // Exceptions are logged rather than rethrown, because an unhandled exception in a
            // timer callback would end the process.
            Logger.Log(Utils.SystemLog.LogMessagesService.ErrorUpdateLdapConnectionPoolCache, new Utils.SystemLog.LogMessageOptions { Exception = exc });
        }
    }

    private void ManagedDomain_RegistrationComplete(object sender, ManagedDomainRegistrationEventArgs eventArgs)
    {
        try
        {
            UnbindAllHostPortItems();
        }
        catch (Exception exc)
        {
            Logger.Log(Utils.SystemLog.LogMessagesService.ErrorUpdateLdapConnectionPoolCache, new Utils.SystemLog.LogMessageOptions { Exception = exc });
        }
    }

    // Each ldap.server vs. ADS_AUTHENTICATION_ENUM has its own item.
    private class HostPortItem
    {
        // ================================================================
        // Host port item constructor, state, and public interface
        // ================================================================

        /// <summary>
        /// Host port item constructor.
        /// </summary>
        /// <param name="directoryId">Directory identifier of a domain controller.</param>
        /// <param name="parentPool">Parent LDAP connection pool.</param>
        public HostPortItem(NtdsDirectoryIdentifier directoryId, LdapConnectionPool parentPool)
        {
            originalDirectoryId = directoryId;
            this.parentPool = parentPool;
            // The resolver runs once per host/port item. The value is fixed for the lifetime of
            // the item, and only replacing the item picks up a new resolution.
            resolvedDirectoryIdentifier = parentPool.directoryIdResolver.ResolveDirectoryIdentifier(directoryId);
            isBound = true;
        }

        /// <summary>
        /// The LDAP connection pool where the item belongs to.
        /// </summary>
        public LdapConnectionPool ParentPool => parentPool;

        /// <summary>
        /// The directory identifier of the domain controller.
        /// </summary>
        public NtdsDirectoryIdentifier OriginalDirectoryId => originalDirectoryId;

        /// <summary>
        /// The resolved directory identifier of the domain controller.
        /// Since the original directory identifier could be dynamic, it is resolved once
        /// and this value becomes different from the original directory identifier.
        /// </summary>
        public NtdsDirectoryIdentifier ResolvedDirectoryIdentifier => resolvedDirectoryIdentifier;

        /// <summary>
        /// Acquires a pool item for the specified connection.
        /// </summary>
        /// <param name="connection">The connection to be bound to a pool item.</param>
        /// <param name="throwFullPoolException">
        /// Determines whether to throw <see cref="LdapConnectionPoolFullException"/> or to return null in case
        /// all pool items are busy.
        /// </param>
        /// <returns>An unused pool item implementing an ICS (LdapConnection) object.</returns>
        public PoolItem AcquirePoolItemForConnection(PooledLdapConnection connection, bool throwFullPoolException)
        {
            lock (this)
            {
                if (!isBound)
                    throw new PoolItemUnboundException();

                // Both limits are per auth option list within one host/port item, not totals
                // across the whole pool.
                var maxSize = connection.IsBackend ? parentPool.backendItemPoolMaxSize : parentPool.itemPoolMaxSize;
                if (!itemsMap.TryGetValue(connection.AuthOptions, out var items))
                {
                    // Create a new list
                    items = new List<PoolItem>(maxSize);
                    itemsMap.Add(connection.AuthOptions, items);
                }

                // Get an item with no other connections pinned to it.
                // Item selection is done in the rotation strategy, that is, we do not search for an item with a minimal last access time
                PoolItem itemToUse = null;

                // The loop prefers a free item with the fewest pins. Because the comparison is
                // strict greater-than, ties keep the earliest item in the list, and the item with
                // zero pins is tried first.
                foreach (var i in items)
                {
                    if (i.CurrentOwner == null)
                    {
                        if ((itemToUse == null) || (itemToUse.PinnedConnectionCount > i.PinnedConnectionCount))
                        {
                            itemToUse = i;
                        }
                    }
                }

                // A free item that already has pins is used only when the list is at its limit.
                // Below the limit a new item is created, so plain connections do not queue behind
                // pinned ones.
                if ((itemToUse == null) || (itemToUse.PinnedConnectionCount > 0))
                {
                    // All pool items are busy or all free pool items have pinned connections
                    if (items.Count < maxSize)
                    {
                        // Create a new LDAP connection
                        // This thread is blocked until the connection is opened
                        itemToUse = new PoolItem(this, connection.AuthOptions);
                        items.Add(itemToUse);

                        PerformanceCounters.IncrementCounter(PerformanceCounters.LdapConnectionsInThePool);
                    }
                    else if (itemToUse == null)
                    {
                        // Only the last inner retry throws the detailed pool-full exception.
                        // Earlier attempts return null, so the caller sleeps and tries again.
                        if (throwFullPoolException)
                        {
                            throw CreatePoolFullException(items);
                        }

                        return null;
                    }
                }

                itemToUse.CurrentOwner = connection;

                return itemToUse;
            }
        }

        /// <summary>
        /// Sets the pool item's new owner that wants to reuse the pool item.
        /// </summary>
        /// <param name="poolItem">Pool item.</param>
        /// <param name="newOwner">New owner.</param>
        public void SetItemOwner(PoolItem poolItem, PooledLdapConnection newOwner)
        {
            lock (this)
            {
                // Monitor.Wait releases the lock while waiting. The loop checks again on every
                // wake-up because PulseAll wakes all waiters, and only one of them gets the item.
                while (poolItem.CurrentOwner != null)
                {
                    Monitor.Wait(this, parentPool.acquireTimeout);
                }

                poolItem.CurrentOwner = newOwner;
            }
        }

        /// <summary>
        /// Notifies that some connection has been released, that is, some pool item could become available.
        /// </summary>
        public void NotifyConnectionReleased()
        {
            lock (this)
            {
                Monitor.PulseAll(this);
            }
        }

        /// <summary>
        /// Purges the unused pool items which exceed the pool size constraints.
        /// </summary>
        /// <param name="authOptions">Authentication options.</param>
        public void RemoveUnusedPoolItems(ADS_AUTHENTICATION_ENUM authOptions)
        {
            lock (this)
            {
                if (!itemsMap.TryGetValue(authOptions, out var items))
                    return;

                // The loop walks backwards so that RemoveAt does not shift entries it has yet to
                // visit.
                for (var i = items.Count - 1; i >= 0; i--)
                {
                    var item = items[i];

                    if (item.CurrentOwner == null && item.PinnedConnectionCount == 0)
                    {
                        var purgeRequired = false;

                        // Once the item is unbound, every idle unpinned item is disposed
                        // regardless of the minimum size or the lifetime. Busy or pinned items
                        // stay until they are released or unpinned.
                        if (!isBound)
                        {
                            // Update Resolved Server Cache callback unbound the host/port item,
                            // so release all pool items.
                            // They will be recreated on a next request.
                            purgeRequired = true;
                        }
                        else
                        {
                            // Returning here, rather than continuing, stops the purge once the
                            // list is down to the minimum size. Items at lower indexes are not
                            // examined any further.
                            if (items.Count <= parentPool.itemPoolMinSize)
                                return;

                            if ((DateTime.Now - item.LastAccess) > parentPool.connectionLifetime)
                                purgeRequired = true;
                        }

                        if (purgeRequired)
                        {
                            items.RemoveAt(i);

                            item.Dispose();

                            PerformanceCounters.DecrementCounter(PerformanceCounters.LdapConnectionsInThePool);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unbinds all pool items.
        /// </summary>
        public void Unbound()
        {
            // The item is removed from the map before the state change. New requests then build a
            // fresh item while this one drains. RemoveHostPortItem leaves the map alone if another
            // item has already replaced this one.
            parentPool.RemoveHostPortItem(this);

            lock (this)
            {
                // Unbound can run more than once, for example from the timer, a registration event
                // and a failed request. Only the first call releases the items.
                if (!isBound)
                    return;

                isBound = false;

                // The owners know if the dictionary has been updated and will create
                // new pool items as soon as they issue new requests
                foreach (var pair in itemsMap)
                    RemoveUnusedPoolItems(pair.Key);
            }
        }

        /// <summary>
        /// Unbinds all pool items if all items are idle.
        /// </summary>
        /// <param name="idlePeriodThreshold">Period of time when the item is considered idle.</param>
        public void UnboundIfAllItemsIdle(TimeSpan idlePeriodThreshold)
        {
            lock (this)
            {
                foreach (var pair in itemsMap)
                {
                    var items = pair.Value;
                    foreach (var item in items)
                    {
                        // A single busy, pinned or recently used item anywhere in the map cancels
                        // the unbind for the whole host/port item.
                        if ((item.CurrentOwner != null) || (item.PinnedConnectionCount > 0))
                            return;

                        if ((DateTime.Now - item.LastAccess) < idlePeriodThreshold)
                            return;
                    }
                }

                // Unbound takes the pool map lock while this item's lock is held. The timer
                // callback already holds the map lock when it calls this method, so the lock order
                // there is the map first, then the item.
                Unbound();
            }
        }

        /// <summary>
        /// Mark server as unavailable if it is tracked.
        /// </summary>
        public void MarkOriginalServerAsDown()
        {
            OnPremiseServerInfoFactory.MarkServerAsDown(OriginalDirectoryId);
        }

        /// <summary>
        /// Mark resolved server as unavailable if it is tracked.
        /// </summary>
        public void MarkResolvedServerAsDown()
        {
            OnPremiseServerInfoFactory.MarkServerAsDown(ResolvedDirectoryIdentifier);
        }

        // ================================================================
        // Host port item private definitions and state
        // ================================================================

        /// <summary>
        /// Creates a pool full exception containing details about the connection's state
        /// for debugging purposes.
        /// </summary>
        /// <param name="items">Connection pool items.</param>
        /// <returns>The pool full exception.</returns>
        private LdapConnectionPoolFullException CreatePoolFullException(List<PoolItem> items)
        {
            var exception = new LdapConnectionPoolFullException(
                string.Format(CultureInfo.InvariantCulture, Strings.ErrorConnectionPoolIsFullTemplate, originalDirectoryId, parentPool.acquireRetries));

            var index = 0;

            foreach (var item in items)
            {
                index++;

                // The keys are numbered from 1 in list order, so entries of the same type do not
                // collide in Exception.Data.
                var name = item.GetType().Name + index.ToString(CultureInfo.InvariantCulture);
                var value = item.ToString();

                exception.Data.Add(name, value);
            }

            return exception;
        }

        // Defines the directory
        private readonly NtdsDirectoryIdentifier originalDirectoryId;

        // Hostname and port after resolution performed when both the original
        // host/port and the host/port are available via DNS
        private readonly NtdsDirectoryIdentifier resolvedDirectoryIdentifier;

        // The parent LDAP connection pool
        private readonly LdapConnectionPool parentPool;

        // Determines if the item is bound to its parent pool
        private bool isBound;

        // The pool items mapped to authentication options
        private readonly Dictionary<ADS_AUTHENTICATION_ENUM, List<PoolItem>> itemsMap = new Dictionary<ADS_AUTHENTICATION_ENUM, List<PoolItem>>();
    }

    /// <summary>
    /// Represents a single item in the pool.
    /// </summary>
    private sealed class PoolItem : IDisposable
    {
        // ================================================================
        // Pool item constructor, state, and public interface
        // ================================================================

        /// <summary>
        /// Initializes a new instance of the PoolItem type providing the parent host/port item
        /// and authentication options.
        /// </summary>
        /// <param name="parentHostPortItem">Host/port item owning this item.</param>
        /// <param name="authOptions">Authentication options.</param>
        public PoolItem(HostPortItem parentHostPortItem, ADS_AUTHENTICATION_ENUM authOptions)
        {
            this.parentHostPortItem = parentHostPortItem;
            this.authOptions = authOptions;

            LastAccess = DateTime.Now;
            connection = CreateConnection();
        }

        /// <summary>
        /// Disposes this pool item.
        /// </summary>
        public void Dispose()
        {
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }

        /// <summary>
        /// Converts the pool item to its string representation. The string describes the item.
        /// </summary>
        /// <returns>The string representation of the pool item.</returns>
        public override string ToString()
        {
            // The owner is read once so that the Busy and Client fields describe the same moment.
            var theCurrentOwner = CurrentOwner;

            var b = new System.Text.StringBuilder();
            b.AppendFormat(CultureInfo.CurrentCulture, "Directory: {0}; ", parentHostPortItem.ResolvedDirectoryIdentifier);
            b.AppendFormat(CultureInfo.CurrentCulture, "Busy: {0}; ", theCurrentOwner != null);
            b.AppendFormat(CultureInfo.CurrentCulture, "Last access: {0}; ", LastAccess.ToString("G", CultureInfo.CurrentCulture));
            b.AppendFormat(CultureInfo.CurrentCulture, "Client: {0}", theCurrentOwner != null ? theCurrentOwner.ClientName : "<none>");
            return b.ToString();
        }

        /// <summary>
        /// Gets the parent host/port item.
        /// </summary>
        public HostPortItem ParentHostPortItem => parentHostPortItem;

        /// <summary>
        /// Provides access to the connection encapsulated in this pool item.
        /// </summary>
        public ILdapConnection Connection
        {
            get
            {
                if (connection == null)
                    throw new ObjectDisposedException(typeof(PoolItem).FullName);

                // Update the last access time
                LastAccess = DateTime.Now;
                return connection;
            }
        }

        /// <summary>Pooled connection.</summary>
        public PooledLdapConnection CurrentOwner
        {
            get
            {
                var weakReference = currentOwner;
                if (weakReference == null)
                    return null;

                // A collected target is reported as null, the same as an explicit release.
                return weakReference.TryGetTarget(out var owner) ? owner : null;
            }

            set
            {
                var notifyConnectionReleased = false;
                Utils.WeakReference<PooledLdapConnection> weakReference;

                if (value == null)
                {
                    weakReference = null;
                    notifyConnectionReleased = true;
                }
                else
                {
                    weakReference = new Utils.WeakReference<PooledLdapConnection>(value);
                }

                // The owner is held as a weak reference. If a wrapper is collected without
                // Dispose, CurrentOwner reads as null and the item counts as free again. No
                // release notification is sent in that case.
                Interlocked.Exchange(ref currentOwner, weakReference);

                // The waiters are notified first, and only then are unused items removed. This
                // lets a thread blocked on this item in SetItemOwner claim it before the purge
                // looks at it.
                if (notifyConnectionReleased)
                {
                    parentHostPortItem.NotifyConnectionReleased();
                    parentHostPortItem.RemoveUnusedPoolItems(authOptions);
                }
            }
        }

        /// <summary>Last access time.</summary>
        public DateTime LastAccess
        {
            get
            {
                // We need the timer resolution to be extremely high because
                // LDAP acquisition operations take place quite frequently
                // and we need to detect idle LDAP connections reliably on faster machines.
                // This technique gives a high resolution, at least ~100ns
                var value = Interlocked.Read(ref lastAccess);
                if (value == 0)
                    return DateTime.MinValue;

                // The value is stored as a file time in one long, so Interlocked can read and
                // write it atomically. Zero is used to mean DateTime.MinValue.
                return DateTime.FromFileTime(value);
            }
            private set
            {
                // We take great care to preserve full value resolution, so we don't use Ticks directly here
                long valueToStore;
                // MinValue maps to 0 because ToFileTime throws for dates before 1601.
                if (value == DateTime.MinValue)
                    valueToStore = 0;
                else
                    valueToStore = value.ToFileTime();

                Interlocked.Exchange(ref lastAccess, valueToStore);
            }
        }

        /// <summary>Authentication options.</summary>
        public ADS_AUTHENTICATION_ENUM AuthOptions => authOptions;

        /// <summary>
        /// Pinned connection count.
        /// </summary>
        public int PinnedConnectionCount => Volatile.Read(ref pinnedConnectionCounter);

        /// <summary>
        /// Increases pin connection counter.
        /// </summary>
        public void IncreasePinConnectionCounter()
        {
            Interlocked.Increment(ref pinnedConnectionCounter);
        }

        /// <summary>
        /// Decrement pin connection counter.
        /// </summary>
        public void DecrementPinConnectionCounter()
        {
            Interlocked.Decrement(ref pinnedConnectionCounter);
        }

        // ================================================================
        // Pool item private definitions and state
        // ================================================================

        // Creates a connection owned by this item
        private ILdapConnection CreateConnection()
        {
            // The connection address carries the auth options, so items with different options for
            // the same server produce distinct identifiers.
            var directoryId = new PoolNtdsDirectoryIdentifier(parentHostPortItem.ResolvedDirectoryIdentifier, authOptions);
            // Credentials are looked up by the original identifier, while the connection targets
            // the resolved one. For example, a caller asking for server A that resolves to B gets
            // B's socket with A's credentials.
            var credential = parentHostPortItem.ParentPool.credentialsProvider.GetCredential(parentHostPortItem.OriginalDirectoryId);

            var connection = parentHostPortItem.ParentPool.connectionFactory.CreateConnection(directoryId, credential);

            try
            {
                SetSessionOptions(connection, authOptions);
                connection.Bind();
            }
            catch (Exception exc)
            {
                // On a server-down error during bind, both the resolved and the original server
                // are marked down. The partly built connection is disposed, and the exception is
                // thrown again so that no item is added to the pool.
                if (exc is DirectoryException directoryException && LdapRequestHelper.IsServerDownException(directoryException))
                {
                    parentHostPortItem.MarkResolvedServerAsDown();
                    parentHostPortItem.MarkOriginalServerAsDown();
                }

                connection.Dispose();
                throw;
            }

            return connection;
        }

        private static void SetSessionOptions(ILdapConnection connection, ADS_AUTHENTICATION_ENUM authOptions)
        {
            if ((authOptions & ADS_AUTHENTICATION_ENUM.ADS_USE_SIGNING) != 0)
            {
                connection.SessionOptions.Signing = true;
            }

            if ((authOptions & ADS_AUTHENTICATION_ENUM.ADS_USE_SEALING) != 0)
            {
                connection.SessionOptions.Sealing = true;
            }

            // 1 = ISC_REQ_DELEGATE
            if ((authOptions & ADS_AUTHENTICATION_ENUM.ADS_USE_DELEGATION) != 0)
            {
                // SspiFlag is ORed rather than assigned, which keeps any flags the connection
                // already has.
                connection.SessionOptions.SspiFlag |= 1;
            }

            // Every pooled connection gets the same referral callback regardless of its auth
            // options.
            connection.SessionOptions.ReferralCallback = AdmReferralCallback.Callback;
        }

        private const int ISC_REQ_DELEGATE = 1;

        // Parent item ("cascading" design)
        private readonly HostPortItem parentHostPortItem;

        // Authentication mode
        private readonly ADS_AUTHENTICATION_ENUM authOptions;

        // Last access time
        private long lastAccess;

        // LDAP connection
        private ILdapConnection connection;

        // Current connection owner
        private Utils.WeakReference<PooledLdapConnection> currentOwner;

        // The number of connections pinned to this pool item
        private int pinnedConnectionCounter;
    }

    // The LDAP connection presented to consumers who acquire this connection
    private class PooledLdapConnection : ILdapConnection
    {
        private readonly LdapConnectionPool parentPool;
        private readonly string clientName;
        private readonly NtdsDirectoryIdentifier directoryId;
        private readonly ADS_AUTHENTICATION_ENUM authOptions;
        private readonly bool isBackend;
        private PoolItem poolItem;

        // Creates a new shared LDAP connection object
        public PooledLdapConnection(
            LdapConnectionPool parentPool,
            NtdsDirectoryIdentifier directoryId,
            ADS_AUTHENTICATION_ENUM authOptions,
            string clientName)
        {
            this.parentPool = parentPool;
            this.clientName = clientName;
            this.directoryId = directoryId;
            this.authOptions = authOptions;
            // Connections to the backend server fall under backendItemPoolMaxSize instead of the
            // general item limit.
            isBackend = StringComparer.OrdinalIgnoreCase.Equals(directoryId.Server, BackendInfo.Instance.Server);

            // Acquiring the item in the constructor means every wrapper built by GetConnection
            // already holds a live, bound connection. If acquisition fails, the constructor throws
            // and no wrapper is returned.
            poolItem = this.parentPool.AcquirePoolItemForConnection(this);
        }

        public PooledLdapConnection(LdapConnectionPool parentPool, PoolItem poolItem, string clientName)
        {
            this.parentPool = parentPool;
            directoryId = poolItem.ParentHostPortItem.OriginalDirectoryId;
            authOptions = poolItem.AuthOptions;
            isBackend = StringComparer.OrdinalIgnoreCase.Equals(directoryId.Server, BackendInfo.Instance.Server);
            this.clientName = clientName;

            // This constructor can block until the current owner of the pinned item releases it. A
            // pinned item is shared in turn by every connection that presents the same cookie.
            poolItem.ParentHostPortItem.SetItemOwner(poolItem, this);
            this.poolItem = poolItem;
        }

        // Disposes this instance returning its underlying connection to the pool.
        //
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (poolItem != null)
            {
                if (disposing)
                {
                    // Clearing the owner wakes any thread waiting in SetItemOwner and may purge
                    // idle items. Setting poolItem to null afterwards makes any later use of this
                    // wrapper throw ObjectDisposedException, and makes a second Dispose do
                    // nothing.
                    poolItem.CurrentOwner = null;
                    poolItem = null;
                }
            }
        }

        // ILdapConnection properties
        //
        public AuthType AuthType
        {
            get
            {
                return Connection.AuthType;
            }
            set
            {
                Connection.AuthType = value;
            }
        }
        public bool AutoBind
        {
            get
            {
                return Connection.AutoBind;
            }

            set
            {
                Connection.AutoBind = value;
            }
        }

        public System.Security.Cryptography.X509Certificates.X509CertificateCollection ClientCertificates
        {
            get
            {
                return Connection.ClientCertificates;
            }
        }

        public System.Net.NetworkCredential Credential
        {
            set
            {
                throw new NotSupportedException();
            }
        }
        public DirectoryIdentifier Directory
        {
            get
            {
                return Connection.Directory;
            }
        }

        public ILdapSessionOptions SessionOptions
        {
            get
            {
                return Connection.SessionOptions;
            }
        }

        public TimeSpan Timeout
        {
            get
            {
                return Connection.Timeout;
            }
            set
            {
                Connection.Timeout = value;
            }
        }

        public LdapConnection UnderlyingConnection
        {
            get
            {
                return Connection.UnderlyingConnection;
            }
        }

        // ILdapConnection methods
        //
        public void Abort(IAsyncResult asyncResult)
        {
            Connection.Abort(asyncResult);
        }

        public IAsyncResult BeginSendRequest(DirectoryRequest request, PartialResultProcessing partialMode, AsyncCallback callback, object state)
        {
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSent);
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSentPerSecond);

            return Connection.BeginSendRequest(request, partialMode, callback, state);
        }

        public IAsyncResult BeginSendRequest(DirectoryRequest request, TimeSpan requestTimeout, PartialResultProcessing partialMode, AsyncCallback callback, object state)
        {
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSent);
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSentPerSecond);

            return Connection.BeginSendRequest(request, requestTimeout, partialMode, callback, state);
        }

        public void Bind()
        {
            // We use Connection object in order to allow the pool to assign another item with a possibly
            // different server name or port before the connection has been established

            try
            {
                Connection.Bind();
            }
            catch (DirectoryException e)
            {
                // Binds always allow servers to be marked down, because a bind has no side effect
                // on directory data.
                if (!HandleException(e, true))
                    throw;

                // This retry runs on whatever pool item HandleException left bound, which may
                // point to a different server.
                Connection.Bind();
            }
        }

        public void Bind(System.Net.NetworkCredential newCredential)
        {
            throw new NotSupportedException();
        }

        public DirectoryResponse EndSendRequest(IAsyncResult asyncResult)
        {
            return Connection.EndSendRequest(asyncResult);
        }

        public DirectoryResponse SendRequest(DirectoryRequest request)
        {
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSent);
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSentPerSecond);

            try
            {
                return Connection.SendRequest(request);
            }
            catch (DirectoryException e)
            {
                // Only a SearchRequest counts as read-only. For any other request type the failed
                // server is not marked down.
                var isSearch = request is SearchRequest;
                if (!HandleException(e, isSearch))
                    throw;

                // Exactly one retry. If it fails as well, the exception goes to the caller and is
                // not handled again.
                return Connection.SendRequest(request);
            }
        }

        public DirectoryResponse SendRequest(DirectoryRequest request, TimeSpan requestTimeout)
        {
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSent);
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSentPerSecond);

            try
            {
                return Connection.SendRequest(request, requestTimeout);
            }
            catch (DirectoryException e)
            {
                var isSearch = request is SearchRequest;
                if (!HandleException(e, isSearch))
                    throw;

                return Connection.SendRequest(request, requestTimeout);
            }
        }

        public async System.Threading.Tasks.Task<DirectoryResponse> SendRequestAsync(DirectoryRequest request, TimeSpan requestTimeout, System.Threading.CancellationToken cancellationToken)
        {
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSent);
            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSentPerSecond);

            try
            {
                return await Connection.SendRequestAsync(request, requestTimeout, cancellationToken);
            }
            catch (DirectoryException e)
            {
                var isSearch = request is SearchRequest;
                if (!HandleException(e, isSearch))
                    throw;

                return await Connection.SendRequestAsync(request, requestTimeout, cancellationToken);
            }
        }

        // Properties
        //
        public string ClientName => clientName;

        public NtdsDirectoryIdentifier DirectoryId => directoryId;

        public ADS_AUTHENTICATION_ENUM AuthOptions => authOptions;

        public bool IsBackend => isBackend;

        public PoolItem PoolItem
        {
            get
            {
                if (poolItem == null)
                    throw new ObjectDisposedException(typeof(PooledLdapConnection).Name);

                return poolItem;
            }
        }

        private ILdapConnection Connection => this.PoolItem.Connection;

        // Tries to recover the connection from the error if possible.
        // Returns 'true' if the failed request should be retried.
        private bool HandleException(DirectoryException directoryException, bool canMarkServersAsDown)
        {
            // Only server-down errors are handled here. Every other directory error goes straight
            // back to the caller without a retry.
            if (LdapRequestHelper.IsServerDownException(directoryException))
            {
                // Unbinding removes the host/port item from the map. The next lookup then builds a
                // new item and runs the resolver again, instead of reusing connections to a server
                // that is down.
                PoolItem.ParentHostPortItem.Unbound();

                // Servers are marked down only for searches and binds. For a write request it may
                // be unknown whether the server applied the change, so it is not retried against
                // another server.
                if (canMarkServersAsDown)
                {
                    PoolItem.ParentHostPortItem.MarkResolvedServerAsDown();
                }

                // Cleanup: first consider the difference between the original directory identifier and the resolved one.
                if (StringComparer.OrdinalIgnoreCase.Equals(PoolItem.ParentHostPortItem.OriginalDirectoryId.Server, PoolItem.ParentHostPortItem.ResolvedDirectoryIdentifier.Server))
                    return false;

                // The resolver is asked again with the caller's original identifier. If the answer
                // differs from the failed resolved server, a retry can reach a different host. If
                // it matches, a retry would hit the same dead server, so the caller gets the error
                // instead.
                var currentOriginalDirectoryIdentifier = parentPool.directoryIdResolver.ResolveDirectoryIdentifier(directoryId);
                if (StringComparer.OrdinalIgnoreCase.Equals(PoolItem.ParentHostPortItem.ResolvedDirectoryIdentifier.Server, currentOriginalDirectoryIdentifier.Server))
                {
                    // The original and the resolved directory identifiers are the same.
                    if (canMarkServersAsDown)
                    {
                        PoolItem.ParentHostPortItem.MarkOriginalServerAsDown();
                    }

                    return false;
                }

                // The original directory identifier is more up-to-date, try to remap it.
                // Setting the current owner to null will cause that the item is going to be freed
                // immediately, so we are not blocking any other users.
                PoolItem.CurrentOwner = null;
                // Rebinding to a fresh pool item makes the Connection property return the new
                // item's connection. That is why the caller's single retry goes to the newly
                // resolved server rather than the one that failed.
                poolItem = parentPool.AcquirePoolItemForConnection(this);

                return true;
            }

            return false;
        }
    }

    // A collection of pool items, each configured uniquely by the directory identifier

    // The pool
    // Key: directory identifier
    private readonly Dictionary<NtdsDirectoryIdentifier, HostPortItem> hostPortMap = new Dictionary<NtdsDirectoryIdentifier, HostPortItem>(NtdsDirectoryIdentifierComparer.Instance);

    // Total number of pool items (active and inactive) allowed
    private readonly int itemPoolMaxSize;

    // Minimum number of pool items to preserve
    private readonly int itemPoolMinSize;

    // Total number of pool items (active and inactive) allowed for the backend server.
    private readonly int backendItemPoolMaxSize;

    // Time after which an unused connection can be purged
    private readonly TimeSpan connectionLifetime;

    // Number of busy pool item attempts while trying to acquire a pool item
    private readonly int acquireRetries;

    // Sleep time before a new acquision attempt
    private readonly TimeSpan acquireTimeout;

    private readonly bool encryptTraffic;

    // Timer to update cache with resolved directory identifiers.
    // The purpose is to fix changes in topology made not with ADM
    private readonly Timer updateResolvedServerCacheTimer;

    // Threshold to unbind host/port items with retrieved directory identifiers different from resolved.
    private readonly TimeSpan updateResolvedServerConnectionIdleThreshold;

    // Map of currently pinned connections
    private readonly Dictionary<string, PinnedConnectionInfo> pinnedConnections = new Dictionary<string, PinnedConnectionInfo>();

    private class PinnedConnectionInfo
    {
        public PinnedConnectionInfo(PoolItem poolItem, string clientName)
        {
            this.poolItem = poolItem;
            this.clientName = clientName;
        }

        public PoolItem PoolItem => poolItem;

        public string ClientName => clientName;

        private readonly PoolItem poolItem;
        private readonly string clientName;
    }

    private class PoolItemUnboundException : InvalidOperationException
    {
        public PoolItemUnboundException()
        { }
    }

    #endregion
}
