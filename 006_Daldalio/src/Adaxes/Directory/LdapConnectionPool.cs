/*
 * Pools bound LDAP connections, grouped first by directory identifier and then by authentication
 * options. GetConnection normalizes the port and security flags, then builds a
 * PooledLdapConnection whose constructor asks the pool for a PoolItem. To find one, the pool looks
 * up or creates a HostPortItem for the identifier, and that item hands out an idle PoolItem that
 * owns the real bound connection. Disposing the wrapper clears the item's owner, which wakes
 * waiting threads and trims idle items. Cookies let callers pin an item so it can be shared. A
 * timer re-resolves identifiers and drops idle buckets whose resolution changed, and domain
 * registration drops all buckets.
 */
namespace Daldalio.Adaxes.Directory
{
    using System;
    using System.Collections.Generic;
    using System.DirectoryServices.Protocols;
    using System.Globalization;
    using System.Net;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Backend;
    using Daldalio.Adaxes.Directory.Configuration;
    using Daldalio.Adaxes.Directory.ServerInfo;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Resources;

    /// <summary>
    ///   <para>Implements connection pool to the LDAP server.</para>
    /// </summary>
    internal sealed class LdapConnectionPool : IDisposable
    {
        /// <summary>
        /// Lower bound kept by RemoveUnusedPoolItems while a HostPortItem is bound: trimming stops
        /// once a list has this many items or fewer. The constructor requires it to be at least 1.
        /// </summary>
        private int itemPoolMinSize;
        /// <summary>
        /// Largest number of PoolItems per auth-options list for non-backend connections. A new
        /// item is created only while the list is shorter than this.
        /// </summary>
        private int itemPoolMaxSize;
        /// <summary>
        /// Used instead of itemPoolMaxSize when the connection's server matches the backend server
        /// (see PooledLdapConnection.IsBackend).
        /// </summary>
        private int backendItemPoolMaxSize;
        /// <summary>
        /// An idle, unpinned item whose LastAccess is older than this is disposed by
        /// RemoveUnusedPoolItems, provided the list is larger than itemPoolMinSize.
        /// </summary>
        private TimeSpan connectionLifetime;
        /// <summary>
        /// Used as the count for both the outer and the inner loop of AcquirePoolItemForConnection,
        /// so one acquisition can make up to acquireRetries squared attempts.
        /// </summary>
        private int acquireRetries;
        /// <summary>
        /// Time slept between inner acquisition attempts. It is also the Monitor.Wait timeout in
        /// SetItemOwner, after which the owner is checked again.
        /// </summary>
        private TimeSpan acquireTimeout;
        /// <summary>
        /// When set, GetConnection adds encryption, signing and sealing to non-SSL requests on
        /// ports that are not secure.
        /// </summary>
        private bool encryptTraffic;

        /// <summary>
        /// Periodic timer that runs UpdateResolvedServerCacheCallback. It is disposed in Dispose.
        /// </summary>
        private Timer updateResolvedServerCacheTimer;
        /// <summary>
        /// A bucket whose resolution changed is dropped only if every item has been idle at least
        /// this long.
        /// </summary>
        private TimeSpan updateResolvedServerConnectionIdleThreshold;

        /// <summary>
        /// Set to disposedState once by Interlocked.Exchange in Dispose and read by
        /// EnsureNotDisposed.
        /// </summary>
        private int disposed;
        private const int disposedState = 1;

        /// <summary>
        /// Creates the underlying connections in PoolItem.CreateConnection.
        /// </summary>
        private ILdapConnectionFactory connectionFactory;
        /// <summary>
        /// Maps an original identifier to the server actually connected to. It is called when a
        /// HostPortItem is created, on each timer tick, and during server-down recovery.
        /// </summary>
        private IDirectoryIdentifierResolver directoryIdResolver;
        /// <summary>
        /// Supplies the credential used for every connection created for a given resolved
        /// identifier and auth options.
        /// </summary>
        private ICredentialsProvider credentialsProvider;

        /// <summary>
        /// Buckets keyed by the normalized identifier that callers asked for, compared with
        /// LdapDirectoryIdentifierComparer. The dictionary itself is the lock object, and an entry
        /// is removed as soon as its bucket is unbound.
        /// </summary>
        private Dictionary<NtdsDirectoryIdentifier, HostPortItem> hostPortMap
            = new Dictionary<NtdsDirectoryIdentifier, HostPortItem>(LdapDirectoryIdentifierComparer.Instance);
        /// <summary>
        /// Maps pin cookies to the pinned PoolItem and client name. The dictionary is its own lock.
        /// </summary>
        private Dictionary<string, PinnedConnectionInfo> pinnedConnections
            = new Dictionary<string, PinnedConnectionInfo>();

        /// <summary>
        /// Shared pool built from configuration during type initialization. If the constructor
        /// throws here, the exception surfaces as a type initialization failure when the class is
        /// first used.
        /// </summary>
        private static LdapConnectionPool instance = CreateDefaultPool();

        #region Public interface

        /// <summary>
        ///   <para>Initializes a new instance of the <see cref="LdapConnectionPool" /> class.</para>
        /// </summary>
        /// <param name="settings">
        ///   The settings which control the pool behaviour.
        /// </param>
        /// <exception cref="ArgumentException">
        ///   At least one of the settings has invalid value.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        ///   At least one of the settings interface implementation is <see langword="null" />.
        /// </exception>
        public LdapConnectionPool(LdapConnectionPoolSettings settings)
        {
            // Checks run before any field is assigned, so a rejected settings object leaves no
            // timer running and no event subscribed. Equal min and max sizes are accepted; for
            // example min 2 with max 1 is rejected.
            if (settings.ItemPoolMinSize < 1)
            {
                throw new ArgumentOutOfRangeException("settings.ItemPoolMinSize");
            }

            if (settings.ItemPoolMaxSize < settings.ItemPoolMinSize)
            {
                throw new ArgumentOutOfRangeException("settings.ItemPoolMaxSize");
            }

            if (settings.AcquireRetries < 1)
            {
                throw new ArgumentOutOfRangeException("settings.AcquireRetries");
            }

            if (settings.ConnectionFactory == null)
            {
                throw new ArgumentNullException("settings.ConnectionFactory");
            }

            if (settings.DirectoryIdResolver == null)
            {
                throw new ArgumentNullException("settings.DirectoryIdResolver");
            }

            if (settings.CredentialsProvider == null)
            {
                throw new ArgumentNullException("settings.CredentialsProvider");
            }

            // Values are copied into fields, so later changes to the settings object have no
            // effect on the pool.
            this.itemPoolMaxSize = settings.ItemPoolMaxSize;
            this.itemPoolMinSize = settings.ItemPoolMinSize;
            this.backendItemPoolMaxSize = settings.BackendItemPoolMaxSize;
            this.connectionLifetime = settings.ConnectionLifetime;
            this.acquireRetries = settings.AcquireRetries;
            this.acquireTimeout = settings.AcquireTimeout;
            this.encryptTraffic = settings.EncryptTraffic;
            this.directoryIdResolver = settings.DirectoryIdResolver;
            this.connectionFactory = settings.ConnectionFactory;
            this.credentialsProvider = settings.CredentialsProvider;
            this.updateResolvedServerConnectionIdleThreshold = settings.UpdateResolvedServerConnectionIdleThreshold;

            // The first callback comes one interval after construction, and later callbacks follow
            // at the same interval on a thread-pool thread. The callback may therefore run
            // concurrently with callers.
            this.updateResolvedServerCacheTimer = new Timer(
                this.UpdateResolvedServerCacheCallback, null, settings.UpdateResolvedServerCacheInterval, settings.UpdateResolvedServerCacheInterval);

            // The event is static, so this subscription keeps the pool reachable until Dispose
            // removes it.
            ManagedDomain.RegistrationComplete += this.ManagedDomain_RegistrationComplete;
        }

        /// <summary>
        ///   <para>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</para>
        /// </summary>
        public void Dispose()
        {
            // Only the first call does the teardown. A concurrent or repeated call sees the flag
            // already set and returns.
            if (Interlocked.Exchange(ref this.disposed, disposedState) == disposedState)
            {
                return;
            }

            // Timer and event sources are detached before the buckets are unbound, so no callback
            // starts work on a pool that is being torn down.
            ManagedDomain.RegistrationComplete -= this.ManagedDomain_RegistrationComplete;
            this.updateResolvedServerCacheTimer.Dispose();
            // Idle items are disposed now. Items still owned are disposed when their owner
            // releases them, because the release path trims unbound buckets without keeping a
            // minimum.
            this.UnbindAllHostPortItems();
        }

        /// <summary>
        ///   <para>Gets an instance of this class.</para>
        /// </summary>
        public static LdapConnectionPool Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        ///   <para>Acquires a pooled connection.</para>
        /// </summary>
        /// <param name="directoryId">The directory identifier containing the host name or the domain name.</param>
        /// <param name="authOptions">The authentication options.</param>
        /// <param name="clientName">The name of the client component to which the created connection will belong to.</param>
        /// <returns>The pooled LDAP connection.</returns>
        /// <exception cref="ArgumentNullException">
        ///   The '<paramref name="directoryId" />' is <see langword="null" />.
        /// </exception>
        /// <exception cref="ObjectDisposedException">
        ///   The method is being called after instance disposal.
        /// </exception>
        /// <exception cref="LdapException">
        ///   The connection pool is full and the connection cannot be acquired.
        /// </exception>
        public ILdapConnection GetConnection(NtdsDirectoryIdentifier directoryId, ADS_AUTHENTICATION_ENUM authOptions, string clientName)
        {
            // Only this entry point checks disposal. Pinning and resolving do not.
            this.EnsureNotDisposed();

            if (directoryId == null)
            {
                throw new ArgumentNullException("directoryId");
            }

            // Normalizes the identifier so that equivalent requests share one bucket. Without SSL,
            // a secure port forces SSL and a standard port is stripped. With SSL, a missing or
            // standard port becomes 636, and a global catalog port becomes 3269.
            string server = directoryId.Server;
            if ((authOptions & ADS_AUTHENTICATION_ENUM.ADS_USE_SSL) == 0)
            {
                // For example, a request without the SSL flag for an identifier on a secure port
                // gets ADS_USE_SSL added, and its port is kept unchanged.
                if (directoryId.HasSecurePort)
                {
                    authOptions |= ADS_AUTHENTICATION_ENUM.ADS_USE_SSL;
                }
                else
                {
                    if (this.encryptTraffic)
                    {
                        authOptions |= ADS_AUTHENTICATION_ENUM.ADS_USE_ENCRYPTION
                            | ADS_AUTHENTICATION_ENUM.ADS_USE_SIGNING
                            | ADS_AUTHENTICATION_ENUM.ADS_USE_SEALING;
                    }

                    // Stripping the standard port makes "server" and "server" with that explicit
                    // port map to the same HostPortItem key.
                    if (directoryId.HasStandardPort)
                    {
                        server = directoryId.ServerWithoutPort;
                        directoryId = new NtdsDirectoryIdentifier(server);
                    }
                }
            }
            else
            {
                // Here the SSL flag was given and the identifier has no port, so ":636" is
                // appended. For example "dc1" becomes "dc1:636".
                if (directoryId.HasNoPort)
                {
                    server += ":" + 636;
                    directoryId = new NtdsDirectoryIdentifier(server);
                }
                else if (directoryId.HasStandardPort)
                {
                    server = directoryId.ServerWithoutPort + ":" + 636;
                    directoryId = new NtdsDirectoryIdentifier(server);
                }
                else if (directoryId.HasGlobalCatalogPort && !directoryId.HasSecurePort)
                {
                    server = directoryId.ServerWithoutPort + ":" + 3269;
                    directoryId = new NtdsDirectoryIdentifier(server);
                }
            }

            // The constructor acquires the pool item right away. It can therefore sleep between
            // retries, or throw LdapConnectionPoolFullException or LdapException, before anything
            // is returned.
            return new PooledLdapConnection(this, directoryId, authOptions, clientName);
        }

        /// <summary>
        ///   <para>
        ///     Pins the <paramref name="connection" /> to be reusable by multiple callers.
        ///     Every call to this method should be completed with the corresponding call of the
        ///     <see cref="UnpinConnection" /> method. The new connection received by calling
        ///     the <see cref="GetPinnedConnection" /> method doesn't have to be returned back to the pool:
        ///     it will be returned after the <see cref="UnpinConnection" /> method is called.
        ///   </para>
        ///   <para>
        ///     The current version of the pool doesn't keep information about how many pinned
        ///     connection were created for an original one. This results in forcing the pool keep the
        ///     connection alive for at least as much time, as an original connection was alive: if you
        ///     create the connection and pin it for 10 minutes and at the 9th minute create 50 pinned
        ///     connections with 2 minutes lifetime each, than all of the connections (i.e. 51 in total)
        ///     will stay alive for 10 minutes.
        ///   </para>
        ///   <para>
        ///     This method doesn't check whether the '<paramref name="connection" />' actually belongs to
        ///     the connection pool - passing a connection of a wrong type may lead to unpredictable results.
        ///   </para>
        /// </summary>
        /// <param name="connection">The connection to pin.</param>
        /// <returns>The pinned connection cookie.</returns>
        public string PinConnection(ILdapConnection connection)
        {
            // The cast throws InvalidCastException for any implementation other than this pool's
            // wrapper.
            PooledLdapConnection pooledConnection = (PooledLdapConnection)connection;

            // The "N" format gives 32 hex digits without hyphens. The loop below regenerates the
            // cookie on the unlikely chance of a collision.
            string cookie = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
            lock (this.pinnedConnections)
            {
                while (this.pinnedConnections.ContainsKey(cookie))
                {
                    cookie = Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
                }

                // The PoolItem itself is stored, not the wrapper. The pin therefore outlives
                // disposal of the connection that was pinned, and later GetPinnedConnection calls
                // reach the same underlying connection.
                PinnedConnectionInfo pinnedConnection = new PinnedConnectionInfo(pooledConnection.PoolItem, pooledConnection.ClientName);
                this.pinnedConnections.Add(cookie, pinnedConnection);
            }

            // The counter is raised outside the dictionary lock. While it is above zero,
            // RemoveUnusedPoolItems keeps the item, and acquisition prefers it only when the list
            // is full.
            pooledConnection.PoolItem.IncreasePinConnectionCounter();
            return cookie;
        }

        /// <summary>
        ///   <para>Gets a pinned connection by its cookie.</para>
        /// </summary>
        /// <param name="cookie">The pinned cookie acquired by calling the <see cref="PinConnection" /> method.</param>
        /// <returns>The pinned connection.</returns>
        /// <exception cref="ArgumentNullException">
        ///   The '<paramref name="cookie" />' is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   The specified cookie is invalid.
        /// </exception>
        public ILdapConnection GetPinnedConnection(string cookie)
        {
            PinnedConnectionInfo pinnedConnectionInfo;
            lock (this.pinnedConnections)
            {
                // A null cookie makes Dictionary.TryGetValue throw ArgumentNullException. An
                // unknown or already unpinned cookie produces the ArgumentException below.
                if (!this.pinnedConnections.TryGetValue(cookie, out pinnedConnectionInfo))
                {
                    throw new ArgumentException(Strings.ErrorInvalidPinnedConnectionCookie);
                }
            }

            // This constructor blocks in SetItemOwner until the item has no current owner. Holders
            // of the same cookie therefore use the shared connection one at a time.
            return new PooledLdapConnection(this, pinnedConnectionInfo.PoolItem, pinnedConnectionInfo.ClientName);
        }

        /// <summary>
        ///   <para>
        ///     Unpins a connection pinned with the by calling <see cref="PinConnection" /> method.
        ///     Every call to this method should be performed for the connection returned by the corresponding
        ///     call of the <see cref="PinConnection"/> method. This method doesn't have to be called for the
        ///     connection returned by the by calling the <see cref="GetPinnedConnection" />.
        ///     To unpin the connection pinned earlier by calling the <see cref="GetPinnedConnection" />
        ///     call the <see cref="ILdapConnection.Dispose" /> method on the originally pinned connection.
        ///   </para>
        /// </summary>
        /// <param name="cookie">The pinned cookie acquired by calling the <see cref="PinConnection" /> method.</param>
        /// <exception cref="ArgumentNullException">
        ///   The '<paramref name="cookie" />' is <see langword="null" />.
        /// </exception>
        public void UnpinConnection(string cookie)
        {
            PinnedConnectionInfo pinnedConnectionInfo;
            lock (this.pinnedConnections)
            {
                // An unknown cookie is ignored, so unpinning twice does nothing the second time.
                if (!this.pinnedConnections.TryGetValue(cookie, out pinnedConnectionInfo))
                {
                    return;
                }

                this.pinnedConnections.Remove(cookie);
            }

            // Decrement first, then trim. This lets an item whose last pin was just removed be
            // disposed at once if it is idle and past its lifetime, or if its bucket is unbound.
            pinnedConnectionInfo.PoolItem.DecrementPinConnectionCounter();
            pinnedConnectionInfo.PoolItem.ParentHostPortItem.RemoveUnusedPoolItems(pinnedConnectionInfo.PoolItem.AuthOptions);
        }

        /// <summary>
        ///   <para>Resolves the <paramref name="directoryId"/>. See the <see cref="DirectoryIdentifierResolver" /> class docs
        ///         for more information about resolving, the resolver used by this class is an instance of this class.</para>
        /// </summary>
        /// <param name="directoryId">The directory identifier to resolve.</param>
        /// <returns>The resolved directory identifier.</returns>
        /// <exception cref="ArgumentNullException">
        ///   The <paramref name="directoryId" /> is <see langword="null"/>.
        /// </exception>
        public NtdsDirectoryIdentifier GetPreferredDirectoryId(NtdsDirectoryIdentifier directoryId)
        {
            if (directoryId == null)
            {
                throw new ArgumentNullException("directoryId");
            }

            // Creates the bucket if needed, which runs the resolver. The result is then cached
            // until the bucket is unbound by the timer, by domain registration or by a server-down
            // error.
            return this.GetHostPortItem(directoryId).ResolvedDirectoryIdentifier;
        }

        #endregion

        #region Non-public members

        private static LdapConnectionPool CreateDefaultPool()
        {
            // Resolution is refreshed every three hours. A changed bucket is dropped only after
            // ten seconds without access to any of its items.
            return new LdapConnectionPool(new LdapConnectionPoolSettings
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
                    CredentialsProvider = new CredentialsProvider()
                });
        }

        private void EnsureNotDisposed()
        {
            // A plain read of the flag. It is enough to reject calls made after Dispose has
            // completed.
            if (this.disposed == disposedState)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }

        private PoolItem AcquirePoolItemForConnection(PooledLdapConnection connection)
        {
            // The outer loop retries only after PoolItemUnboundException, and it fetches the
            // bucket again because unbound buckets are removed from the map. The inner loop polls
            // the same bucket.
            for (int i = 0; i < this.acquireRetries; i++)
            {
                try
                {
                    HostPortItem hostPortItem = this.GetHostPortItem(connection.DirectoryId);

                    // Only the last inner attempt asks for an exception when the pool is full. For
                    // example, with 3 retries and a 1 s timeout, attempts 0 and 1 may return null
                    // and sleep 1 s each, and attempt 2 either returns an item or throws
                    // LdapConnectionPoolFullException, which is not caught here.
                    for (int j = 0; j < this.acquireRetries; j++)
                    {
                        bool throwFullPoolException = j == this.acquireRetries - 1;
                        PoolItem poolItem = hostPortItem.AcquirePoolItemForConnection(connection, throwFullPoolException);
                        if (poolItem != null)
                        {
                            return poolItem;
                        }

                        Thread.Sleep(this.acquireTimeout);
                    }
                }
                catch (PoolItemUnboundException)
                {
                    // Retry later from the first step
                }
            }

            // Reached only when every outer attempt ended with the bucket becoming unbound,
            // because the last inner attempt always returns or throws.
            string exceptionMessage = string.Format(
                CultureInfo.CurrentCulture, Strings.ErrorConnectTemplate, connection.DirectoryId.Server);
            throw new LdapException(52, exceptionMessage);
        }

        private HostPortItem GetHostPortItem(NtdsDirectoryIdentifier directoryId)
        {
            // Double-checked lookup. The HostPortItem is built outside the lock because its
            // constructor calls the resolver, and the map lock should not be held during that
            // call.
            HostPortItem hostPortItem;
            lock (this.hostPortMap)
            {
                if (this.hostPortMap.TryGetValue(directoryId, out hostPortItem))
                {
                    return hostPortItem;
                }
            }

            hostPortItem = new HostPortItem(directoryId, this);

            lock (this.hostPortMap)
            {
                // When two threads race, the first item added wins and the other thread's copy is
                // dropped. The dropped copy has no pool items yet, so nothing needs disposing.
                if (!this.hostPortMap.ContainsKey(directoryId))
                {
                    this.hostPortMap.Add(directoryId, hostPortItem);
                }
                else 
                {
                    hostPortItem = this.hostPortMap[directoryId];
                }
            }

            return hostPortItem;
        }

        private void RemoveHostPortItem(HostPortItem hostPortItem)
        {
            lock (this.hostPortMap)
            {
                HostPortItem resultItem;
                // Reference equality ensures that an old unbound bucket never removes a newer
                // bucket registered later under the same key.
                if (this.hostPortMap.TryGetValue(hostPortItem.OriginalDirectoryId, out resultItem)
                        && resultItem == hostPortItem)
                {
                    this.hostPortMap.Remove(hostPortItem.OriginalDirectoryId);
                }
            }
        }

        private void UnbindAllHostPortItems()
        {
            lock (this.hostPortMap)
            {
                // Unbound calls RemoveHostPortItem, which removes entries from this map. Iterating
                // a copy avoids changing the dictionary during enumeration, and the nested lock on
                // the same thread succeeds because Monitor is reentrant.
                var hostPortItems = new List<HostPortItem>(this.hostPortMap.Values);
                foreach (HostPortItem hostPortItem in hostPortItems)
                {
                    hostPortItem.Unbound();
                }
            }
        }

        private void UpdateResolvedServerCacheCallback(object state)
        {
            try
            {
                // A snapshot is taken under the lock, and resolution runs outside it, as the
                // comment below explains.
                Dictionary<NtdsDirectoryIdentifier, HostPortItem> hostPortMapSnapshot;
                lock (this.hostPortMap)
                {
                    hostPortMapSnapshot = new Dictionary<NtdsDirectoryIdentifier, HostPortItem>(
                        this.hostPortMap, LdapDirectoryIdentifierComparer.Instance);
                }

                // Call directory id resolver out of the lock in order to avoid the
                // possible deadlocks because of the managed domain/backend info classes
                // locks.
                Dictionary<NtdsDirectoryIdentifier, NtdsDirectoryIdentifier> cachedAliasesToUpdate
                    = new Dictionary<NtdsDirectoryIdentifier, NtdsDirectoryIdentifier>(LdapDirectoryIdentifierComparer.Instance);
                foreach (KeyValuePair<NtdsDirectoryIdentifier, HostPortItem> hostPortItemPair in hostPortMapSnapshot)
                {
                    NtdsDirectoryIdentifier resolvedItem;
                    try
                    {
                        // A failed resolution skips only that entry. It is tried again on the next
                        // tick.
                        resolvedItem = this.directoryIdResolver.ResolveDirectoryIdentifier(hostPortItemPair.Value.OriginalDirectoryId);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    // Only identifiers whose fresh resolution differs from the cached one are
                    // collected for the second pass.
                    if (!resolvedItem.Equals(hostPortItemPair.Value.ResolvedDirectoryIdentifier))
                    {
                        cachedAliasesToUpdate[hostPortItemPair.Value.OriginalDirectoryId] = resolvedItem;
                    }
                }

                // The live map is checked again, because a bucket may have been removed or
                // replaced between the snapshot and this point.
                lock (this.hostPortMap)
                {
                    foreach (var pair in cachedAliasesToUpdate)
                    {
                        HostPortItem hostPortItem;
                        if (this.hostPortMap.TryGetValue(pair.Key, out hostPortItem))
                        {
                            if (!hostPortItem.ResolvedDirectoryIdentifier.Equals(pair.Value))
                            {
                                // A busy or recently used bucket is left alone and keeps its old
                                // target until a later tick. Once it is unbound, the next
                                // GetHostPortItem creates a new bucket with a fresh resolution.
                                hostPortItem.UnboundIfAllItemsIdle(this.updateResolvedServerConnectionIdleThreshold);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure is caught and logged as a warning. An exception escaping a timer
                // callback would be unhandled on a thread-pool thread.
                BackgroundThreadException be = new BackgroundThreadException(Strings.ErrorUpdateLdapConnectionPoolCache, e);
                Logger.Log(MessageType.Warning, be);
            }
        }

        /// <summary>
        /// Drops every bucket, so connections requested after a domain registration resolve their
        /// identifiers again. Failures are logged, not rethrown to the event raiser.
        /// </summary>
        private void ManagedDomain_RegistrationComplete(object sender, EventArgs eventArgs)
        {
            try
            {
                this.UnbindAllHostPortItems();
            }
            catch (Exception e)
            {
                BackgroundThreadException be = new BackgroundThreadException(Strings.ErrorUpdateLdapConnectionPoolCache, e);
                Logger.Log(MessageType.Warning, be);
            }
        }

        #endregion

        #region Types

        /// <summary>
        /// The wrapper that callers receive. It owns one PoolItem until Dispose and forwards calls
        /// to that item's connection. The item holds only a weak reference back to it, so an
        /// undisposed wrapper that gets collected makes the item appear free again.
        /// </summary>
        private class PooledLdapConnection : ILdapConnection
        {
            private readonly LdapConnectionPool parentPool;
            private readonly string clientName;

            private readonly NtdsDirectoryIdentifier directoryId;
            private readonly ADS_AUTHENTICATION_ENUM authOptions;
            private readonly bool isBackend;

            private PoolItem poolItem;

            public PooledLdapConnection(
                LdapConnectionPool parentPool, NtdsDirectoryIdentifier directoryId,
                ADS_AUTHENTICATION_ENUM authOptions, string clientName)
            {
                this.parentPool = parentPool;
                this.clientName = clientName;

                this.directoryId = directoryId;
                this.authOptions = authOptions;
                // Compares the full Server string, including any port suffix added by
                // GetConnection, case-insensitively with the backend server. The result selects
                // which maximum pool size applies.
                this.isBackend = StringComparer.OrdinalIgnoreCase.Equals(directoryId.Server, BackendInfo.Current.Server);

                // Acquisition comes last, because the pool reads DirectoryId, AuthOptions and
                // IsBackend from this object while choosing an item.
                this.poolItem = this.parentPool.AcquirePoolItemForConnection(this);
            }

            /// <summary>
            /// Used for pinned connections. Identifier and options are taken from the item's bucket
            /// and from the item itself, instead of being normalized by GetConnection.
            /// </summary>
            public PooledLdapConnection(LdapConnectionPool parentPool, PoolItem poolItem, string clientName)
            {
                this.parentPool = parentPool;
                this.directoryId = poolItem.ParentHostPortItem.OriginalDirectoryId;
                this.authOptions = poolItem.AuthOptions;
                this.isBackend = StringComparer.OrdinalIgnoreCase.Equals(directoryId.Server, BackendInfo.Current.Server);
                this.clientName = clientName;

                // Blocks until the previous holder releases the item. The owner is assigned under
                // the bucket lock before the field is set.
                poolItem.ParentHostPortItem.SetItemOwner(poolItem, this);

                this.poolItem = poolItem;
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// After the first call, poolItem is null, so a second Dispose does nothing. Clearing
            /// the owner wakes threads waiting in SetItemOwner and runs a trim of the bucket.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (this.poolItem != null)
                {
                    if (disposing)
                    {
                        this.poolItem.CurrentOwner = null;
                        this.poolItem = null;
                    }
                }
            }

            #region ILdapConnection members

            /// <summary>
            /// Each forwarding member goes through Connection, which throws ObjectDisposedException
            /// after Dispose and updates the item's LastAccess on every use.
            /// </summary>
            public AuthType AuthType
            {
                get 
                {
                    return this.Connection.AuthType;
                }

                set 
                {
                    this.Connection.AuthType = value;
                }
            }

            public bool AutoBind
            {
                get 
                {
                    return this.Connection.AutoBind;
                }

                set 
                {
                    this.Connection.AutoBind = value;
                }
            }
            
            public X509CertificateCollection ClientCertificates
            {
                get 
                {
                    return this.Connection.ClientCertificates;
                }
            }

            /// <summary>
            /// Credentials come from the pool's provider when the shared connection is created, so
            /// callers cannot replace them.
            /// </summary>
            public NetworkCredential Credential
            {
                set
                {
                    throw new NotSupportedException();
                }
            }

            public DirectoryIdentifier Directory
            {
                get {
                    return this.Connection.Directory; 
                }
            }

            public ILdapSessionOptions SessionOptions
            {
                get 
                {
                    return this.Connection.SessionOptions;
                }
            }

            public TimeSpan Timeout
            {
                get 
                {
                    return this.Connection.Timeout;
                }

                set 
                {
                    this.Connection.Timeout = value;
                }
            }

            public LdapConnection UnderlayingConnection 
            {
                get 
                { 
                    return this.Connection.UnderlayingConnection; 
                }
            }

            /// <summary>
            /// Forwarded without counters or server-down recovery.
            /// </summary>
            public void Abort(IAsyncResult asyncResult)
            {
                this.Connection.Abort(asyncResult);
            }

            /// <summary>
            /// Counters are raised before sending. The asynchronous paths do not go through
            /// HandleException, so a server-down error there is not retried.
            /// </summary>
            public IAsyncResult BeginSendRequest(
                DirectoryRequest request, PartialResultProcessing partialMode, AsyncCallback callback, object state)
            {
                PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSent);
                PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSentPerSecond);

                return this.Connection.BeginSendRequest(request, partialMode, callback, state);
            }

            public IAsyncResult BeginSendRequest(
                DirectoryRequest request, TimeSpan requestTimeout, PartialResultProcessing partialMode, AsyncCallback callback, object state)
            {
                PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSent);
                PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSentPerSecond);

                return this.Connection.BeginSendRequest(request, requestTimeout, partialMode, callback, state);
            }

            /// <summary>
            /// Retries once after HandleException has moved this wrapper to a new item. A second
            /// failure propagates.
            /// </summary>
            public void Bind()
            {
                try
                {
                    this.Connection.Bind();
                }
                catch (DirectoryException de)
                {
                    if (!this.HandleException(de))
                    {
                        throw;
                    }

                    this.Connection.Bind();
                }
            }

            /// <summary>
            /// Rejected for the same reason as the Credential setter.
            /// </summary>
            public void Bind(NetworkCredential newCredential)
            {
                throw new NotSupportedException();
            }

            public DirectoryResponse EndSendRequest(IAsyncResult asyncResult)
            {
                return this.Connection.EndSendRequest(asyncResult);
            }

            /// <summary>
            /// Same pattern as Bind: one retry, on a new pool item, only for server-down errors
            /// that HandleException recovers from.
            /// </summary>
            public DirectoryResponse SendRequest(DirectoryRequest request)
            {
                PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSent);
                PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSentPerSecond);

                try
                {
                    return this.Connection.SendRequest(request);
                }
                catch (DirectoryException de)
                {
                    if (!this.HandleException(de))
                    {
                        throw;
                    }

                    return this.Connection.SendRequest(request);
                }
            }

            public DirectoryResponse SendRequest(DirectoryRequest request, TimeSpan requestTimeout)
            {
                PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSent);
                PerformanceCounters.IncrementCounter(PerformanceCounters.LdapRequestsSentPerSecond);

                try
                {
                    return this.Connection.SendRequest(request, requestTimeout);
                }
                catch (DirectoryException de)
                {
                    if (!this.HandleException(de))
                    {
                        throw;
                    }

                    return this.Connection.SendRequest(request, requestTimeout);
                }
            }

            #endregion

            public string ClientName
            {
                get
                {
                    return this.clientName;
                }
            }

            public NtdsDirectoryIdentifier DirectoryId
            {
                get
                {
                    return this.directoryId;
                }
            }

            public ADS_AUTHENTICATION_ENUM AuthOptions
            {
                get
                {
                    return this.authOptions;
                }
            }

            public bool IsBackend
            {
                get
                {
                    return this.isBackend;
                }
            }

            /// <summary>
            /// Throws after Dispose, so every forwarding member fails once the wrapper has been
            /// released.
            /// </summary>
            public PoolItem PoolItem
            {
                get
                {
                    if (this.poolItem == null)
                    {
                        throw new ObjectDisposedException(typeof(PooledLdapConnection).Name);
                    }

                    return this.poolItem;
                }
            }

            private ILdapConnection Connection
            {
                get
                {
                    return this.PoolItem.Connection;
                }
            }

            /// <summary>
            /// Recovers only from server-down errors. The bucket is unbound, so it leaves the map
            /// and its idle items are closed. For example, if "domain" resolved to "dc1" and dc1
            /// goes down, a resolver that now returns "dc2" leads to a new bucket and a retry. If
            /// the names match, or the resolver still returns "dc1", the method returns false.
            /// </summary>
            private bool HandleException(DirectoryException directoryException)
            {
                if (LdapRequestHelper.IsServerDownException(directoryException))
                {
                    HostPortItem hostPortItem = this.PoolItem.ParentHostPortItem;

                    hostPortItem.Unbound();

                    // Exit if the server identifiers aren't aliases.
                    if (StringComparer.OrdinalIgnoreCase.Equals(
                            hostPortItem.OriginalDirectoryId.Server, hostPortItem.ResolvedDirectoryIdentifier.Server))
                    {
                        return false;
                    }

                    // Restore the connection to the initial state - force it to allocate
                    // a connection again in order to send the request to a resolved server.
                    NtdsDirectoryIdentifier resolvedDirectoryId = this.parentPool.directoryIdResolver.ResolveDirectoryIdentifier(this.directoryId);

                    // Exit if the newly resolved server is the same as the original one
                    // (can happen when the resolution result was cached for too long or
                    // was changed between the initial resolution and this call).
                    if (StringComparer.OrdinalIgnoreCase.Equals(
                            hostPortItem.ResolvedDirectoryIdentifier.Server, resolvedDirectoryId.Server))
                    {
                        return false;
                    }

                    // Releasing the old item first lets the trim on its now unbound bucket dispose
                    // it unless it is pinned. The new acquisition then builds a fresh bucket,
                    // because the old one is gone from the map.
                    this.PoolItem.CurrentOwner = null;
                    this.poolItem = this.parentPool.AcquirePoolItemForConnection(this);

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// One bucket per normalized identifier. The resolved identifier is fixed at construction,
        /// and once unbound the bucket refuses new acquisitions. Locking on the instance guards
        /// itemsMap and isBound and also serves as the monitor for SetItemOwner waits.
        /// </summary>
        private class HostPortItem
        {
            private readonly NtdsDirectoryIdentifier originalDirectoryId;
            private readonly NtdsDirectoryIdentifier resolvedDirectoryIdentifier;
            private readonly LdapConnectionPool parentPool;

            private bool isBound;
            private readonly Dictionary<ADS_AUTHENTICATION_ENUM, List<PoolItem>> itemsMap
                = new Dictionary<ADS_AUTHENTICATION_ENUM, List<PoolItem>>();

            public HostPortItem(NtdsDirectoryIdentifier directoryId, LdapConnectionPool parentPool)
            {
                this.originalDirectoryId = directoryId;
                this.parentPool = parentPool;

                // A resolver exception propagates out of the constructor. It is not a
                // PoolItemUnboundException, so AcquirePoolItemForConnection does not retry it.
                this.resolvedDirectoryIdentifier = parentPool.directoryIdResolver.ResolveDirectoryIdentifier(directoryId);
                this.isBound = true;
            }

            public LdapConnectionPool ParentPool
            {
                get 
                {
                    return this.parentPool;
                }
            }

            public NtdsDirectoryIdentifier OriginalDirectoryId
            {
                get
                {
                    return this.originalDirectoryId;
                }
            }

            public NtdsDirectoryIdentifier ResolvedDirectoryIdentifier
            {
                get
                {
                    return this.resolvedDirectoryIdentifier;
                }
            }

            /// <summary>
            /// Prefers a free item with no pins, and otherwise grows the list if there is room.
            /// Only when the list is full does it fall back to the free item with the fewest pins.
            /// Example with max 2: items A (free, 1 pin) and B (owned) give A, because the list is
            /// full; with only A in the list, a new item is created instead.
            /// </summary>
            public PoolItem AcquirePoolItemForConnection(PooledLdapConnection connection, bool throwFullPoolException)
            {
                lock (this)
                {
                    // Callers catch this and fetch a fresh bucket from the map.
                    if (!this.isBound)
                    {
                        throw new PoolItemUnboundException();
                    }

                    int poolItemMaxSize = connection.IsBackend
                        ? this.parentPool.backendItemPoolMaxSize : this.parentPool.itemPoolMaxSize;

                    List<PoolItem> items;
                    if (!this.itemsMap.TryGetValue(connection.AuthOptions, out items))
                    {
                        // Lists are created on first use for each auth-options value and are never
                        // removed, even when trimming empties them.
                        items = new List<PoolItem>(poolItemMaxSize);
                        this.itemsMap.Add(connection.AuthOptions, items);
                    }

                    PoolItem newItem = null;
                    foreach (PoolItem item in items)
                    {
                        if (item.CurrentOwner == null)
                        {
                            // The strict comparison keeps the first of several free items with
                            // equal pin counts.
                            if (newItem == null || newItem.PinnedConnectionCount > item.PinnedConnectionCount)
                            {    
                                newItem = item;
                            }
                        }
                    }
    
                    if (newItem == null || newItem.PinnedConnectionCount > 0)
                    {
                        if (items.Count < poolItemMaxSize)
                        {
                            // The PoolItem constructor opens and binds a connection while this
                            // lock is held. If that fails, the exception propagates and nothing is
                            // added.
                            newItem = new PoolItem(this, connection.AuthOptions);
                            items.Add(newItem);

                            PerformanceCounters.IncrementCounter(PerformanceCounters.LdapConnectionsInThePool);
                        }
                        else if (newItem == null)
                        {
                            if (throwFullPoolException)
                            {
                                // Thrown only on the caller's last attempt. Earlier attempts
                                // return null so the caller can sleep and retry.
                                throw this.CreatePoolFullException(items);
                            }

                            return null;
                        }
                    }

                    // Assigned under the lock, so no other thread can pick the same item between
                    // selection and ownership.
                    newItem.CurrentOwner = connection;
                    return newItem;
                }
            }

            public void SetItemOwner(PoolItem poolItem, PooledLdapConnection newOwner)
            {
                lock (this)
                {
                    // Monitor.Wait releases the lock while waiting. The loop checks again after
                    // each PulseAll or timeout, so it can also notice an owner that was
                    // garbage-collected, and it has no overall time limit.
                    while (poolItem.CurrentOwner != null)
                    {
                        Monitor.Wait(this, this.parentPool.acquireTimeout);
                    }

                    poolItem.CurrentOwner = newOwner;
                }
            }

            /// <summary>
            /// PulseAll wakes every waiter in SetItemOwner, and each one checks ownership again
            /// under the lock.
            /// </summary>
            public void NotifyConnectionReleased()
            {
                lock (this)
                {
                    // Notify the waiting threads that the connection has been released. 
                    Monitor.PulseAll(this);
                }
            }

            /// <summary>
            /// Scans from the end, so RemoveAt does not shift unvisited items. Example with min 1,
            /// lifetime 5 min, and items [A idle 10 min, B idle 1 min, C owned]: C is skipped, B is
            /// kept as too recent, and A is disposed because the count 3 exceeds 1. When unbound,
            /// every free unpinned item is disposed, with no minimum.
            /// </summary>
            public void RemoveUnusedPoolItems(ADS_AUTHENTICATION_ENUM authOptions)
            {
                lock (this)
                {
                    List<PoolItem> items;
                    if (!this.itemsMap.TryGetValue(authOptions, out items))
                    {
                        return;
                    }

                    for (int i = items.Count - 1; i >= 0; i--)
                    {
                        PoolItem item = items[i];

                        if (item.CurrentOwner == null && item.PinnedConnectionCount == 0)
                        {
                            bool unbindConnection = false;
                            if (!this.isBound)
                            {
                                unbindConnection = true;
                            }
                            else
                            {
                                // Unbind the least recently used if a timeout is used or
                                // the connection is too old, but leave the minimum pool size.
                                if (items.Count <= this.parentPool.itemPoolMinSize)
                                {
                                    // Stops the whole scan, not just this item, once the list has
                                    // shrunk to the minimum.
                                    break;
                                }

                                if (DateTime.Now.Subtract(item.LastAccess) > this.parentPool.connectionLifetime)
                                {
                                    unbindConnection = true;
                                }
                            }
    
                            if (unbindConnection)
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
            /// Removing from the map first means new requests build a fresh bucket. Owned or pinned
            /// items stay in the lists and are disposed later by the trim that runs when their
            /// owner is cleared.
            /// </summary>
            public void Unbound()
            {
                this.parentPool.RemoveHostPortItem(this);

                lock (this)
                {
                    // Unbind the item only once.
                    if (!this.isBound)
                    {
                        return;
                    }

                    this.isBound = false;

                    // RemoveUnusedPoolItems changes only the lists, not itemsMap itself, so this
                    // enumeration stays valid. The lock it takes is reentrant.
                    foreach (var itemsPair in this.itemsMap)
                    {
                        this.RemoveUnusedPoolItems(itemsPair.Key);
                    }
                }
            }

            /// <summary>
            /// Leaves the bucket alone if any item is owned, pinned or used within the threshold.
            /// For example, with a 10 s threshold, an item last accessed 4 s ago keeps the bucket
            /// bound. A bucket with no items is always unbound.
            /// </summary>
            public void UnboundIfAllItemsIdle(TimeSpan idlePeriodThreshold)
            {
                lock (this)
                {
                    foreach (var itemsPair in this.itemsMap)
                    {
                        var poolItems = itemsPair.Value;
                        foreach (var poolItem in poolItems)
                        {
                            // If the current PoolItem is busy or has pinned connection then don't do anything.
                            if (poolItem.CurrentOwner != null || poolItem.PinnedConnectionCount > 0)
                            {
                                return;
                            }

                            // Don't unbound if the time since the last access to some connection is less than the threshold.
                            if (DateTime.Now.Subtract(poolItem.LastAccess) < idlePeriodThreshold)
                            {
                                return;
                            }
                        }
                    }

                    this.Unbound();
                }
            }

            /// <summary>
            /// Each item is added to the exception's Data with a key made of the type name and a
            /// 1-based index, for example "PoolItem1", and its ToString text as the value.
            /// </summary>
            private LdapConnectionPoolFullException CreatePoolFullException(List<PoolItem> items)
            {
                string exceptionMessage = string.Format(
                    CultureInfo.InvariantCulture,
                    Strings.ErrorConnectionPoolIsFullTemplate,
                    this.originalDirectoryId, this.parentPool.acquireRetries);

                LdapConnectionPoolFullException exception = new LdapConnectionPoolFullException(exceptionMessage);

                int itemIndex = 0;
                foreach (PoolItem item in items)
                {
                    itemIndex++;
                    string itemKey = item.GetType().Name + itemIndex.ToString(CultureInfo.InvariantCulture);

                    string itemInfo = item.ToString();
                    exception.Data.Add(itemKey, itemInfo);
                }

                return exception;
            }
        }

        /// <summary>
        /// Wraps one underlying connection, opened and bound in the constructor. It tracks last
        /// access, the current owner and a pin count, and disposal closes the connection only once.
        /// </summary>
        private sealed class PoolItem : IDisposable
        {
            private readonly HostPortItem parentHostPortItem;
            private readonly ADS_AUTHENTICATION_ENUM authOptions;

            private long lastAccess;
            private ILdapConnection connection;

            /// <summary>
            /// A weak reference, so an abandoned wrapper does not keep the item marked as busy
            /// forever.
            /// </summary>
            private WeakReference<PooledLdapConnection> currentOwner;
            private int pinnedConnectionCounter;

            public PoolItem(HostPortItem parentHostPortItem, ADS_AUTHENTICATION_ENUM authOptions)
            {
                this.parentHostPortItem = parentHostPortItem;
                this.authOptions = authOptions;

                this.LastAccess = DateTime.Now;
                this.connection = this.CreateConnection();
            }

            /// <summary>
            /// Disposal never changes the owner or the pin count. The item is removed from its list
            /// before this is called.
            /// </summary>
            public void Dispose()
            {
                if (this.connection != null)
                {
                    this.connection.Dispose();
                    this.connection = null;
                }
            }

            public override string ToString()
            {
                // The owner is read once, so the Busy and Client parts of the text agree with each
                // other.
                PooledLdapConnection owner = this.CurrentOwner;

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Directory: {0}; ", this.parentHostPortItem.ResolvedDirectoryIdentifier);
                sb.AppendFormat("Busy: {0}; ", owner != null);
                sb.AppendFormat("Last access: {0}; ", this.LastAccess.ToString("G", CultureInfo.CurrentCulture));
                sb.AppendFormat("Client: {0}", owner != null ? owner.ClientName : "<none>");

                return sb.ToString();
            }

            public HostPortItem ParentHostPortItem
            {
                get
                {
                    return this.parentHostPortItem;
                }
            }

            /// <summary>
            /// Every access refreshes LastAccess, so lifetime and idle checks measure from the last
            /// use, not from creation.
            /// </summary>
            public ILdapConnection Connection
            {
                get
                {
                    if (this.connection == null)
                    {
                        throw new ObjectDisposedException(typeof(PoolItem).FullName);
                    }

                    this.LastAccess = DateTime.Now;
                    return this.connection;
                }
            }

            public PooledLdapConnection CurrentOwner
            {
                // Returns null both when no owner was set and when the owner has been collected.
                // Either way, the item counts as free.
                get
                {
                    WeakReference<PooledLdapConnection> girefCopy = this.currentOwner;
                    if (girefCopy == null)
                    {
                        return null;
                    }

                    PooledLdapConnection result;
                    if (!girefCopy.TryGetTarget(out result))
                    {
                        return null;
                    }

                    return result;
                }

                // Taking an owner sends no notification. Releasing it wakes waiters and then
                // trims, which may dispose this very item if its bucket is unbound or it is older
                // than the lifetime.
                set
                {
                    bool newOwnerIsNull = false;
                    WeakReference<PooledLdapConnection> weakReference;
                    if (value == null)
                    {
                        weakReference = null;
                        newOwnerIsNull = true;
                    }
                    else
                    {
                        weakReference = new WeakReference<PooledLdapConnection>(value);
                    }

                    Interlocked.Exchange<WeakReference<PooledLdapConnection>>(ref this.currentOwner, weakReference);

                    if (newOwnerIsNull)
                    {
                        this.parentHostPortItem.NotifyConnectionReleased();
                        this.parentHostPortItem.RemoveUnusedPoolItems(this.authOptions);
                    }
                }
            }

            /// <summary>
            /// Stored as a file-time long, so reads and writes are atomic through Interlocked even
            /// where 64-bit writes are not. A value of 0 stands for DateTime.MinValue.
            /// </summary>
            public DateTime LastAccess
            {
                get
                {
                    long copy = Interlocked.Read(ref this.lastAccess);
                    if (copy == 0)
                    {
                        return DateTime.MinValue;
                    }

                    return DateTime.FromFileTime(copy);
                }

                private set
                {
                    long value2;
                    if (value == DateTime.MinValue)
                    {
                        value2 = 0;
                    }
                    else
                    {
                        value2 = value.ToFileTime();
                    }

                    Interlocked.Exchange(ref this.lastAccess, value2);
                }
            }

            public ADS_AUTHENTICATION_ENUM AuthOptions
            {
                get
                {
                    return this.authOptions;
                }
            }

            /// <summary>
            /// The volatile read lets acquisition and trimming see pin changes made on other
            /// threads without a lock.
            /// </summary>
            public int PinnedConnectionCount
            {
                get
                {
                    return Thread.VolatileRead(ref this.pinnedConnectionCounter);
                }
            }

            public void IncreasePinConnectionCounter()
            {
                Interlocked.Increment(ref this.pinnedConnectionCounter);
            }

            public void DecrementPinConnectionCounter()
            {
                Interlocked.Decrement(ref this.pinnedConnectionCounter);
            }

            /// <summary>
            /// The connection targets the resolved identifier combined with the auth options, and
            /// the credential is looked up for that same combination. Session options are set
            /// before Bind.
            /// </summary>
            private ILdapConnection CreateConnection()
            {
                PoolNtdsDirectoryIdentifier poolItemDirectoryId
                    = new PoolNtdsDirectoryIdentifier(this.parentHostPortItem.ResolvedDirectoryIdentifier, this.authOptions);
                NetworkCredential credential = this.parentHostPortItem.ParentPool.credentialsProvider.GetCredential(poolItemDirectoryId);
                var createdConnection = this.parentHostPortItem.ParentPool.connectionFactory.CreateConnection(
                    poolItemDirectoryId, credential);
                try
                {
                    SetSessionOptions(createdConnection, this.authOptions);
                    createdConnection.Bind();
                }
                catch
                {
                    // On any failure in setup or Bind, the connection is disposed before the
                    // exception is rethrown, so no half-built connection is left open.
                    createdConnection.Dispose();
                    throw;
                }

                return createdConnection;
            }

            private const int ISC_REQ_DELEGATE = 0x00000001;

            /// <summary>
            /// The certificate is accepted only if it matches the connection's server host name and
            /// X509Chain.Build succeeds with the default chain policy. A missing certificate is rejected.
            /// </summary>
            private static bool VerifyServerCertificate(LdapConnection connection, X509Certificate certificate)
            {
                return Daldalio.Adaxes.Utils.LdapConnectionBuilder.VerifyServerCertificate(connection, certificate);
            }

            /// <summary>
            /// Only signing, sealing and delegation are mapped to session options here. The
            /// remaining auth options reach the connection through the identifier passed to the
            /// factory.
            /// </summary>
            private static void SetSessionOptions(ILdapConnection connection, ADS_AUTHENTICATION_ENUM authOptions)
            {
                // Set authentication flags.
                if ((authOptions & ADS_AUTHENTICATION_ENUM.ADS_USE_SIGNING) != 0)
                {
                    connection.SessionOptions.Signing = true;
                }

                if ((authOptions & ADS_AUTHENTICATION_ENUM.ADS_USE_SEALING) != 0)
                {
                    connection.SessionOptions.Sealing = true;
                }

                if ((authOptions & ADS_AUTHENTICATION_ENUM.ADS_USE_DELEGATION) != 0)
                {
                    connection.SessionOptions.SspiFlag |= ISC_REQ_DELEGATE;
                }

                // Every pooled connection gets the same referral callback and the same certificate
                // check, whatever its auth options.
                connection.SessionOptions.ReferralCallback = AdmReferralCallback.Callback;
                connection.SessionOptions.VerifyServerCertificate = VerifyServerCertificate;
            }
        }

        /// <summary>
        /// Thrown by HostPortItem.AcquirePoolItemForConnection when the bucket is unbound, and
        /// caught by the pool's retry loop. The protected constructor supports serialization.
        /// </summary>
        [Serializable]
        private class PoolItemUnboundException : InvalidOperationException
        {
            public PoolItemUnboundException()
            {
            }

            protected PoolItemUnboundException(
                System.Runtime.Serialization.SerializationInfo info, 
                System.Runtime.Serialization.StreamingContext context)
                    : base(info, context)
            {
            }
        }

        /// <summary>
        /// Default provider. It returns the credential held by the server info for the given
        /// identifier.
        /// </summary>
        private class CredentialsProvider : ICredentialsProvider
        {
            public NetworkCredential GetCredential(NtdsDirectoryIdentifier directoryId)
            {
                if (directoryId == null)
                {
                    throw new ArgumentNullException("directoryId");
                }

                return ServerInfoFactory.GetServerInfo(directoryId).Credential;
            }
        }

        /// <summary>
        /// Default factory used by CreateDefaultPool. Each call creates a new LdapConnectionImpl
        /// for the given identifier and credential.
        /// </summary>
        internal class LdapConnectionFactory : ILdapConnectionFactory
        {
            public ILdapConnection CreateConnection(LdapDirectoryIdentifier identifier, NetworkCredential credential)
            {
                return new LdapConnectionImpl(identifier, credential);
            }
        }

        /// <summary>
        /// Immutable record kept per cookie. It holds the pinned item and the client name reported
        /// by wrappers created from the cookie.
        /// </summary>
        private class PinnedConnectionInfo
        {
            private readonly PoolItem poolItem;
            private readonly string clientName;

            public PinnedConnectionInfo(PoolItem poolItem, string clientName)
            {
                this.poolItem = poolItem;
                this.clientName = clientName;
            }

            public PoolItem PoolItem
            {
                get
                {
                    return this.poolItem;
                }
            }

            public string ClientName
            {
                get
                {
                    return this.clientName;
                }
            }
        }

        #endregion
    }
}
