using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.SystemLog;
using Logger = Daldalio.Adaxes.Logger;

namespace Daldalio.Adaxes.Utils.Security;

/// <summary>
/// Represents base class for managing credentials: storing encrypted by <see cref="DataProtector.ProtectData"/>
/// in the secure storage <see cref="ReplicableSecureStorage"/>.
/// Provides caching and automatically tracks credential changes on another servers to correctly update local cache. 
/// </summary>
/// <typeparam name="TKey"> The type of key. </typeparam>
internal abstract class CredentialManager<TKey>
{
    /// <summary>
    /// Guards the cache reference, the update flag and every read or write of the storage that must
    /// stay consistent with the cache. Subclasses take it too, so a lock taken here must not wait
    /// on anything that in turn waits for this lock.
    /// </summary>
    protected readonly object SyncRoot = new object();

    /// <summary>
    /// After one minute a read starts a background refresh but still answers from the cache; after
    /// five minutes the entry is checked against storage first, on the calling thread.
    /// </summary>
    private readonly TimeSpan cacheUpdateInterval = new TimeSpan(0, 1, 0);
    private readonly TimeSpan cacheExpirationInterval = new TimeSpan(0, 5, 0);
    /// <summary>
    /// A removed item stays findable by its id for five minutes, so a lookup by id still succeeds
    /// for a short while after the key is gone.
    /// </summary>
    private readonly TimeSpan removedItemLifeTime = TimeSpan.FromMinutes(5);

    private bool initialized;
    private CredentialCache cache;
    private DateTime cacheLastUpdated = DateTime.MinValue;
    private bool cacheIsBeingUpdated;
    private readonly ICurrentDateTime currentDate;

    protected CredentialManager(ICurrentDateTime currentDate = null)
    {
        this.currentDate = currentDate ?? CurrentDateTime.Instance;
    }

    /// <summary>
    /// Gets the name of this manager.
    /// </summary>
    protected abstract string Name { get; }

    /// <summary>
    /// Gets the cached credential count.
    /// </summary>
    public int CachedCredentialCount
    {
        get
        {
            lock (this.SyncRoot)
            {
                return this.Cache.Count;
            }
        }
    }

    /// <summary>
    /// Gets all cached credential keys.
    /// </summary>
    public IEnumerable<TKey> CachedCredentialKeys
    {
        get
        {
            lock (this.SyncRoot)
            {
                return this.Cache.Keys;
            }
        }
    }

    /// <summary>
    /// Gets a comparer that's used to compare two keys.
    /// </summary>
    protected abstract IEqualityComparer<TKey> KeyComparer { get; }

    /// <summary>
    /// Gets a value indicating whether updates (changed/added/deleted) are 
    /// written to the log and sent to Data Management Agent.
    /// </summary>
    protected virtual bool HandleCredentialUpdateNotifications => false;

    /// <summary>
    /// Converts string to key.
    /// </summary>
    /// <param name="str">
    /// A <see cref="T:System.String"/> value.
    /// </param>
    /// <returns>
    /// The key instance that was created from the specified string.
    /// </returns>
    protected abstract TKey ConvertStringToKey(string str);

    /// <summary>
    /// Converts key to string.
    /// </summary>
    /// <param name="key">
    /// The key instance to convert.
    /// </param>
    /// <returns>        
    /// The <see cref="T:System.String"/> that represents the specified key object.       
    /// </returns>
    protected abstract string ConvertKeyToString(TKey key);

    /// <summary>
    /// Initializes this <see cref="CredentialManager{TKey}"/> instance.
    /// </summary>
    /// <param name="context"> The initialization context. </param>
    /// <exception cref="T:System.InvalidOperationException"> 
    /// This instance is already initialized.
    /// </exception>
    /// <exception cref="T:System.ArgumentNullException">
    /// The <paramref name="context"/> parameter is a null reference (<c>Nothing</c>).
    /// </exception>
    public virtual void Startup(InitializationContext context)
    {
        // Startup is allowed once per initialization; after Shutdown it may be called again,
        // because Shutdown clears the flag.
        if (this.initialized)
        {
            throw new InvalidOperationException(ConfigurationStrings.ErrorObjectIsAlreadyInitialized);
        }

        // The cache must exist and the flag must be set before LoadCache, since LoadCache reads
        // the cache through the Cache property, which throws while the manager is not initialized.
        this.cache = this.CreateCache();
        this.initialized = true;

        if (context != null)
        {
            // Convert from the old format, i.e. read data from the old credential storage and migrate it to the new storage
            var restoredFromBackup = context.RestoreConfigurationInfo != null;
            // A restore that brought credentials back re-imports them from the file store even
            // when this is not a first start.
            var forceUpgrade = restoredFromBackup 
                && context.RestoreConfigurationInfo.CredentialsRestored;

            var shouldMigrateData = context.IsFirstStart
                && context.ConfigurationSetMaxVersion < AdaxesVersions.Adaxes20211;
            
            if (shouldMigrateData || forceUpgrade)
            {
                // The category is emptied before the import, so entries missing from the file
                // store do not survive alongside the imported ones.
                ReplicableSecureStorage.DeleteAllCategoryData(this.Name);
                var credentialStore = FileSystemCredentialStorage.Instance;
                var credentials = credentialStore.LoadCredentials(this.Name);

                foreach (var credentialPair in credentials)
                {
                    var blob = CredentialManagerItem.CredentialToByteArray(credentialPair.Value);
                    ReplicableSecureStorage.SetData(this.Name, credentialPair.Key, blob);
                }
            }

            // The file store is deleted only after the whole initialization has run, so a failed
            // start leaves it in place for the next attempt.
            if (context.IsFirstStart || restoredFromBackup)
            {
                context.AfterInitActions.Add(delegate
                {
                    FileSystemCredentialStorage.Instance.DeleteCredentials(this.Name);
                });
            }
        }
        this.LoadCache();
    }

    /// <summary>
    /// Releases all resources used by this <see cref="CredentialManager{TKey}"/> instance.
    /// </summary>
    /// <returns>
    /// <c>true</c> if the object was un-initialized
    /// with this call; otherwise, <c>false</c>.
    /// </returns>
    public virtual bool Shutdown()
    {
        if (!this.initialized)
        {
            return false;
        }

        this.initialized = false;
        this.cache = null;

        return true;
    }

    /// <summary>
    /// Stores the credential.
    /// </summary>
    /// <param name="key"> The key. </param>
    /// <param name="credential"> The credential. </param>
    /// <returns>
    /// The string identifying stored credential (see <see cref="Adaxes.Configuration.SecureString.Key"/>).
    /// </returns>
    /// <exception cref="T:System.ArgumentNullException">
    /// The <paramref name="key"/> or <paramref name="credential"/> parameter is a null reference (<c>Nothing</c>).
    /// </exception>
    public Guid SetCredential(TKey key, NetworkCredential credential)
    {
        // Key conversion and serialization happen outside the lock; only the storage write and the
        // cache update must be atomic together.
        var storeKey = ConvertKeyToString(key);
        var blob = CredentialManagerItem.CredentialToByteArray(credential);

        lock (SyncRoot)
        {
            // The id returned by storage is kept with the cached item, and later comparisons of
            // that id show whether another server changed the value.
            var id = ReplicableSecureStorage.SetData(this.Name, storeKey, blob);
            this.Cache.SetItem(key, new CredentialManagerItem(credential, id));
            return id;
        }
    }

    /// <summary>
    /// Retrieves the credential.
    /// </summary>
    /// <param name="key">
    /// The parameter identifying stored credential.
    /// </param>
    /// <returns>
    /// The credential with the specified key or <c>null</c> if not found.
    /// </returns>
    /// <exception cref="T:System.ArgumentNullException">
    /// The <paramref name="key"/> parameter is a <c>null</c> reference (<c>Nothing</c>).
    /// </exception>
    public NetworkCredential GetCredential(TKey key)
    {
        if (!this.TryGetCredentialItem(key, out var item))
        {
            return null;
        }

        return item.Credential;
    }

    /// <summary>
    /// Removes the credential from the store.
    /// </summary>
    /// <param name="key">The key of credential to remove.</param>
    /// <returns>
    /// <c>true</c> if the credential with the specified key was found in the store (in cache) and was
    /// successfully removed; otherwise, <c>false</c>.
    /// </returns>
    public bool RemoveCredential(TKey key)
    {
        lock (this.SyncRoot)
        {
            var storeKey = ConvertKeyToString(key);
            ReplicableSecureStorage.DeleteData(this.Name, storeKey);
            // The storage entry is deleted even when the key is not cached, so false means only
            // that the cache did not hold it.
            return this.Cache.RemoveItem(key);
        }
    }

    /// <summary>
    /// Determines whether the credential with specified key exists in the store (in cache) or not.
    /// </summary>
    /// <param name="key"></param>
    /// <returns>
    /// <c>true</c> if the credential with the specified key exists in the store (in cache);
    /// otherwise <c>false</c>.
    /// </returns>
    public bool ContainsCachedCredential(TKey key)
    {
        lock (this.SyncRoot)
        {
            return this.Cache.ContainsKey(key);
        }
    }

    /// <summary>
    /// Clears cached credentials and loads them from the store for immediate use. 
    /// </summary>
    public void ReloadCache()
    {
        lock (this.SyncRoot)
        {
            // Clear also drops the id-based entries and their removal times, so lookups by id for
            // recently removed items stop working after a reload.
            this.Cache.Clear();
            this.LoadCache();
        }
    }

    protected bool TryGetCredentialItem(TKey key, out CredentialManagerItem item)
    {
        CredentialManagerItem cachedItem;

        lock (this.SyncRoot)
        {
            // cacheLastUpdated starts at MinValue, so the first read after construction would
            // count as expired; Startup prevents that by setting it in LoadCache.
            var cacheAge = this.currentDate.GetNow() - this.cacheLastUpdated;
            var cacheExpired = cacheAge > this.cacheExpirationInterval;
            var needsUpdateCache = cacheExpired || cacheAge > this.cacheUpdateInterval;
            // TryGetByKey returns true when the key was already cached, so isNewItem is true for
            // an existing item, despite its name.
            var isNewItem = this.Cache.TryGetByKey(key, out cachedItem);

            // An entry is checked against storage on this thread only when the whole cache is
            // older than five minutes or the key is missing. Otherwise the cached value is
            // returned as is.
            if (cacheExpired || (cachedItem == null))
            {
                var wasUpdated = false;
                var storeKey = this.ConvertKeyToString(key);

                if (cachedItem != null)
                {
                    // Only the stored id is compared, so an unchanged value costs no read and no
                    // decryption.
                    wasUpdated = ReplicableSecureStorage.IsDataChanged(this.Name, storeKey, cachedItem.CredentialId);
                }

                if (wasUpdated || (cachedItem == null))
                {
                    ReplicableSecureStorageData itemData = ReplicableSecureStorage.GetData(this.Name, storeKey);
                    if (itemData != null)
                    {
                        cachedItem = new CredentialManagerItem(itemData);
                        this.Cache.SetItem(key, cachedItem);

                        // Notifications run on the thread pool so the handlers do not run while
                        // SyncRoot is held. The key and item are copied into locals first, so each
                        // work item sees its own values.
                        if (wasUpdated) // Item that replaced an old one in our cache
                        {
                            var tmpKey = key;
                            var tmpCachedItem = cachedItem;
                            ThreadPool.QueueUserWorkItem(
                                _ => this.NotifyCredentialChanged(
                                    tmpKey, 
                                    tmpCachedItem.Credential));
                        }
                        else if (!isNewItem) // Item loaded from store and added to cache
                        {
                            var tmpKey = key;
                            var tmpCachedItem = cachedItem;
                            ThreadPool.QueueUserWorkItem(
                                _ => this.NotifyCredentialAdded(
                                    tmpKey, 
                                    tmpCachedItem.Credential));
                        }
                    }
                }
            }

            // The flag allows only one background refresh at a time. It is cleared by the refresh
            // itself, or here when queuing fails, so a failed queue does not block every later
            // refresh.
            if (needsUpdateCache && !this.cacheIsBeingUpdated)
            {
                try
                {
                    this.cacheIsBeingUpdated = true;
                    ThreadPool.QueueUserWorkItem(UpdateCacheThreadProc, this);
                }
                catch (Exception ex)
                {
                    this.cacheIsBeingUpdated = false;                    
                    Logger.Log(LogMessagesService.ErrorUpdateCredentialCache, this.Name, new()
                        { Exception = ex });
                }
            }

            item = cachedItem;
            return cachedItem != null;
        }
    }

    protected bool TryGetCredentialItem(Guid id, out CredentialManagerItem item)
    {
        lock (this.SyncRoot)
        {
            return this.cache.TryGetById(id, out item);
        }
    }

    protected virtual void OnCredentialAdded(TKey key, NetworkCredential newCredential)
    {
    }

    protected virtual void OnCredentialChanged(TKey key, NetworkCredential newCredential)
    {
    }

    protected virtual void OnCredentialDeleted(TKey key)
    {
    }

    /// <summary>
    /// The whole new cache is built outside the lock and then swapped in under it, so readers never
    /// see a half-loaded cache.
    /// </summary>
    private static void UpdateCacheThreadProc(object stateInfo) 
    {
        // Cache may be updated from this method only!
        var credentialManager = (CredentialManager<TKey>) stateInfo;
        try
        {
            CredentialCache cache = credentialManager.CreateCache();
            credentialManager.LoadCache(cache);

            // These collections are usually empty and therefore need not be very optimized 
            var newItems = new List<KeyValuePair<TKey, CredentialManagerItem>>();
            var changedItems = new List<KeyValuePair<TKey, CredentialManagerItem>>();
            var deletedItemKeys = new List<TKey>();

            lock (credentialManager.SyncRoot)
            {
                // Ids of items dropped from the old cache are carried into the new one until their
                // removal time has passed, so lookups by id for recent items survive the swap.
                cache.CopyItemsToBeRemovedFrom(credentialManager.Cache);

                // Differences are found under the lock against the cache being replaced. The
                // handlers are then called after the lock is released, so they never run while
                // SyncRoot is held.
                if (credentialManager.HandleCredentialUpdateNotifications)
                {
                    foreach (var pair in cache)
                    {
                        CredentialManagerItem currentItem;
                        if (!credentialManager.Cache.TryGetByKey(pair.Key, out currentItem))
                        {
                            newItems.Add(pair);
                        }
                        else if (pair.Value.CredentialId != currentItem.CredentialId)
                        {
                            changedItems.Add(pair);
                        }
                    }

                    foreach (var key in credentialManager.Cache.Keys)
                    {
                        if (!cache.ContainsKey(key))
                        {
                            deletedItemKeys.Add(key);
                        }
                    }
                }

                credentialManager.cache = cache;
                credentialManager.cacheLastUpdated = credentialManager.currentDate.GetNow();
                // If the refresh throws before this point, the catch below clears the flag, so a
                // later read starts another refresh.
                credentialManager.cacheIsBeingUpdated = false;
            }
            
            if (credentialManager.HandleCredentialUpdateNotifications)
            {
                foreach (var item in newItems)
                {
                    credentialManager.NotifyCredentialAdded(item.Key, item.Value.Credential);
                }

                foreach (var item in changedItems)
                {
                    credentialManager.NotifyCredentialChanged(item.Key, item.Value.Credential);
                }

                foreach (var key in deletedItemKeys)
                {
                    credentialManager.NotifyCredentialDeleted(key);
                }
            }
        }
        catch (Exception e)
        {
            lock (credentialManager.SyncRoot)
            {
                credentialManager.cacheIsBeingUpdated = false;
            }
            Logger.Log(LogMessagesService.ErrorUpdateCredentialCache, credentialManager.Name, new() { Exception = e } );
        }
    }

    private void ThrowIfNotInitialized()
    {
        if (!this.initialized)
        {
            throw new InvalidOperationException(Strings.ErrorObjectIsNotInitialized);
        }
    }

    private CredentialCache Cache
    {
        get
        {
            this.ThrowIfNotInitialized();
            return this.cache;
        }
    }

    private void LoadCache()
    {
        this.LoadCache(this.cache);
        this.cacheLastUpdated = this.currentDate.GetNow();
    }

    private void LoadCache(CredentialCache destinationCache)
    {
        if (destinationCache == null)
        {
            throw new ArgumentNullException(nameof(destinationCache));
        }

        foreach (var pair in ReplicableSecureStorage.GetAllCategoryData(this.Name))
        {
            TKey key;
            try
            {
                // Entries whose names cannot be turned into a key of this manager are skipped, not
                // treated as an error.
                key = this.ConvertStringToKey(pair.Key);
            }
            catch (Exception)
            {
                // Key can not be converted, because it may have completely different format
                continue;
            }

            // Items already in the destination are kept as they are, so LoadCache on the live
            // cache adds keys but never refreshes changed values.
            if (!destinationCache.ContainsKey(key)) // Do not reload existing item
            {
                var item = new CredentialManagerItem(pair.Value);
                destinationCache.SetItem(key, item);
            }
        }
    }

    private CredentialCache CreateCache()
    {
        return new CredentialCache(this);
    }

    private void NotifyCredentialAdded(TKey key, NetworkCredential newCredential)
    {
        if (!this.HandleCredentialUpdateNotifications)
        {
            return;
        }

        try
        {
            this.OnCredentialAdded(key, newCredential);
        }
        catch (Exception e)
        {
            Logger.Log(LogMessagesService.ErrorHandleCredentialAdded, this.Name, new(){Exception = e});
        }
    }

    private void NotifyCredentialChanged(TKey key, NetworkCredential newCredential)
    {
        if (!this.HandleCredentialUpdateNotifications)
        {
            return;
        }

        try
        {
            this.OnCredentialChanged(key, newCredential);
        }
        catch (Exception e)
        {
            Logger.Log(LogMessagesService.ErrorHandleCredentialChanged, this.Name, new(){Exception = e});
        }
    }

    private void NotifyCredentialDeleted(TKey key)
    {
        if (!this.HandleCredentialUpdateNotifications)
        {
            return;
        }

        try
        {
            this.OnCredentialDeleted(key);
        }
        catch (Exception e)
        {
            Logger.Log(LogMessagesService.ErrorHandleCredentialDeleted, this.Name, new(){Exception = e});
        }
    }
    
    /// <summary>
    /// Holds cached credentials.
    /// </summary>
    private class CredentialCache : IEnumerable<KeyValuePair<TKey, CredentialManagerItem>>
    {
        private readonly CredentialManager<TKey> owner;
        private readonly Dictionary<TKey, CredentialManagerItem> key2ItemMap;
        private readonly Dictionary<Guid, CredentialManagerItem> id2ItemMap = new();
        private readonly Dictionary<Guid, DateTime> id2RemoveTimeMap = new();

        public CredentialCache(CredentialManager<TKey> owner)
        {
            this.owner = owner;
            this.key2ItemMap = new Dictionary<TKey, CredentialManagerItem>(owner.KeyComparer);
        }

        #region IEnumerable<KeyValuePair<TKey,CredentialManagerItem>> Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public IEnumerator<KeyValuePair<TKey, CredentialManagerItem>> GetEnumerator()
        {
            return this.key2ItemMap.GetEnumerator();
        }

        #endregion

        public int Count => this.key2ItemMap.Count;

        public TKey[] Keys
        {
            get
            {
                var keys = new TKey[this.key2ItemMap.Keys.Count];
                this.key2ItemMap.Keys.CopyTo(keys, 0);
                return keys;
            }
        }

        public void Clear()
        {
            this.key2ItemMap.Clear();
            this.id2ItemMap.Clear();
            this.id2RemoveTimeMap.Clear();
        }

        public bool ContainsKey(TKey key)
        {
            return this.key2ItemMap.ContainsKey(key);
        }

        /// <summary>
        /// An id that is absent from the source's removal-time map gets a fresh five-minute period.
        /// For example, an item replaced at 10:00 stays findable by its old id until 10:05.
        /// </summary>
        public void CopyItemsToBeRemovedFrom(CredentialManager<TKey>.CredentialCache source)
        {
            foreach (var pair in source.id2ItemMap)
            {
                if (!this.id2ItemMap.ContainsKey(pair.Key))
                {
                    DateTime removeTime;
                    if (!source.id2RemoveTimeMap.TryGetValue(pair.Key, out removeTime))
                    {
                        removeTime = this.GetTimeToRemove();
                    }

                    if (removeTime > this.owner.currentDate.GetNow())
                    {
                        this.id2ItemMap.Add(pair.Key, pair.Value);
                        this.id2RemoveTimeMap.Add(pair.Key, removeTime);
                    }
                }
            }
        }

        /// <summary>
        /// Setting an item cancels any pending removal of its id. The id of a value that is
        /// replaced under the same key stays in the id map with no removal time.
        /// </summary>
        public void SetItem(TKey key, CredentialManagerItem item)
        {
            this.key2ItemMap[key] = item;
            this.id2ItemMap[item.CredentialId] = item;
            this.id2RemoveTimeMap.Remove(item.CredentialId);
        }

        public bool RemoveItem(TKey key)
        {
            CredentialManagerItem removedItem;
            if (!this.key2ItemMap.Remove(key, out removedItem))
            {
                return false;
            }

            // The key mapping goes at once. The id mapping stays until the removal time, and is
            // dropped only when a background refresh builds a new cache.
            this.id2RemoveTimeMap[removedItem.CredentialId] = this.GetTimeToRemove();
            return true;
        }

        public bool TryGetByKey(TKey key, out CredentialManagerItem item)
        {
            return this.key2ItemMap.TryGetValue(key, out item);
        }

        public bool TryGetById(Guid id, out CredentialManagerItem item)
        {
            return this.id2ItemMap.TryGetValue(id, out item);
        }

        private DateTime GetTimeToRemove()
        {
            return this.owner.currentDate.GetNow().Add(this.owner.removedItemLifeTime);
        }
    }
}
