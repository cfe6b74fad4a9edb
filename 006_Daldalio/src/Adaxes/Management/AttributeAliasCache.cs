/*
 * Keeps one process-wide snapshot of the merged attribute aliases from the configuration set
 * settings, together with the uSNChanged value read alongside them. For two minutes after the last
 * check the snapshot is returned without touching the directory. After that, uSNChanged is read
 * again, and the aliases are reloaded only if it has changed. ResetCache drops the snapshot so
 * that the next call reloads. The snapshot field is swapped under a lock, while the directory
 * reads run outside it.
 */
namespace Daldalio.Adaxes.Management;

using System;
using System.Collections.ObjectModel;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;

using IADM = Daldalio.Adaxes.Interop.Adsi.Management.IAdmAttributeAlias;
using IADMs = Daldalio.Adaxes.Interop.Adsi.Management.IAdmAttributeAliasesOps;

internal class AttributeAliasCache
{
    #region Singleton implementation

    private static readonly object instanceSyncRoot = new();
    private static AttributeAliasCache instance;

    public static AttributeAliasCache Instance
    {
        get
        {
            if (instance == null)
            {
                lock (instanceSyncRoot)
                {
                    if (instance == null)
                    {
                        var tempInstance = new AttributeAliasCache();
                        // The barrier comes before publishing the instance, so threads that pass
                        // the unlocked null check cannot see a half-built object.
                        System.Threading.Thread.MemoryBarrier();
                        instance = tempInstance;
                    }
                }
            }
            return instance;
        }
    }

    #endregion

    #region Private Data

    /// <summary>
    /// Window after a check during which the cached snapshot is trusted without reading uSNChanged.
    /// </summary>
    static readonly TimeSpan noCheckCachePeriod = TimeSpan.FromMinutes(2);

    #endregion

    #region Private Type

    private class CacheInfo
    {
        private readonly ReadOnlyCollection<IADM> aliases;
        private readonly long lastKnownUsnChanged;
        private DateTime lastCheckTime;

        public CacheInfo(IADM[] aliases, long lastKnownUsnChanged)
        {
            this.aliases = new ReadOnlyCollection<IADM>(aliases);
            this.lastKnownUsnChanged = lastKnownUsnChanged;
            this.lastCheckTime = DateTime.Now;
        }

        public long LastKnownUsnChanged
        {
            get
            {
                return lastKnownUsnChanged;
            }
        }

        /// <summary>
        /// Returns new alias objects with copied name arrays, so callers can change the result
        /// without changing the cached snapshot.
        /// </summary>
        public IADM[] GetAliases()
        {
            IADM[] clone = new IADM[aliases.Count];
            for (int i = 0; i < aliases.Count; ++i)
            {
                var a = aliases[i];
                clone[i] = new AdmAttributeAlias(
                        a.AliasName,
                        (string[]) a.AttributeNames.Clone()
                    );
            }

            return clone;
        }

        public bool NeedCheck()
        {
            lock (this)
            {
                // For example, a check at minute 0 makes this true from minute 2 onward.
                return (lastCheckTime + noCheckCachePeriod) <= DateTime.Now;
            }
        }

        public void ReniewLastCheckTime()
        {
            lock (this)
            {
                lastCheckTime = DateTime.Now;
            }
        }
    }

    #endregion

    #region Private Fields

    CacheInfo cacheInfo = null;

    #endregion

    #region Public Methods

    public long GetUsnChanged()
    {
        return GetCacheInfo().LastKnownUsnChanged;
    }

    public IADM[] GetAttributeAliases()
    {
        return GetCacheInfo().GetAliases();
    }

    public void ResetCache()
    {
        lock (this)
        {
            cacheInfo = null;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Two threads that find the cache stale at the same moment can both reload it; the one that
    /// assigns last wins.
    /// </summary>
    CacheInfo GetCacheInfo()
    {
        CacheInfo cache;
        IAdmObject settings;
        lock (this)
        {
            cache = cacheInfo;
        }

        if (cache != null)
        {
            if (!cache.NeedCheck())
                return cache;
            settings = GetConfigurationSetSettings();
            long usnChanged = ReadUsnChanged(settings);
            // If uSNChanged is unchanged, the aliases are kept and only the two-minute window is
            // restarted.
            if (cache.LastKnownUsnChanged == usnChanged)
            {
                cache.ReniewLastCheckTime();
                return cache;
            }
        }
        else
        {
            settings = GetConfigurationSetSettings();
        }

        // Reached when there is no snapshot yet or when uSNChanged has changed, so the aliases are
        // read again.
        cache = ReadCacheInfo(settings);

        lock (this)
        {
            cacheInfo = cache;
        }

        return cache;
    }

    static IAdmObject GetConfigurationSetSettings()
    {
        return AdmObjectBinder.BindToObject(AdmConfigurationSetSettings.ConfigurationSetSettingsPath);
    }

    static CacheInfo ReadCacheInfo(IAdmObject admObj)
    {
        long usnChanged = ReadUsnChanged(admObj);
        return new CacheInfo(
            ((IADMs) (object) admObj).GetAliases(Interop.Adsi.Management.ADM_GETATTRALIASMODE_ENUM.ADM_GETATTRALIASMODE_MERGED),
            usnChanged
        );
    }

    static long ReadUsnChanged(IAdmObject obj)
    {
        // If uSNChanged is missing, the result is 0, and that 0 is cached and compared like any
        // other value.
        var largeInt = obj.GetAttributeValue<Interop.Adsi.DataTypes.IADsLargeInteger>("uSNChanged", default, /*throwIfNotFound*/false);
        return (largeInt == default)
            ? 0
            : AdsLargeInteger.ToInt64(largeInt);
    }

    #endregion
}
