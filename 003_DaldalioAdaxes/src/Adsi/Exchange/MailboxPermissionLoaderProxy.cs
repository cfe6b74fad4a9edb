/*
 * Caches a per-trustee auto-mapping flag in front of a mailbox parameters loader, and fetches only
 * the trustees not yet cached, in a single batch. The cache lock is held only while the dictionary
 * is read or written. The loader call runs under its own lock, so lookups are not blocked during a
 * fetch and fetches run one at a time.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal class MailboxPermissionLoaderProxy
    {
        readonly IExchangeMailboxParametersLoader loader;
        readonly Dictionary<AdmObjectReference, bool> autoMappingCache;
        public MailboxPermissionLoaderProxy(IExchangeMailboxParametersLoader loader)
        {
            this.loader = loader;
            autoMappingCache = new Dictionary<AdmObjectReference, bool>();
        }
        /// <summary>
        /// Returns a snapshot copy taken under the lock, so callers can enumerate it while other
        /// threads add entries.
        /// </summary>
        public IDictionary<AdmObjectReference, bool> AutoMappingCache
        {
            get
            {
                lock (autoMappingCache)
                {
                    return new Dictionary<AdmObjectReference, bool>(autoMappingCache);
                }
            }
        }
        public bool[] GetAutoMappingsFor(IList<AdmObjectReference> trustees)
        {
            List<AdmObjectReference> missingTrustees = null;
            lock (autoMappingCache)
            {
                foreach (AdmObjectReference trustee in trustees)
                {
                    if (!autoMappingCache.ContainsKey(trustee))
                    {
                        if (missingTrustees == null)
                        {
                            missingTrustees = new List<AdmObjectReference>();
                        }
                        missingTrustees.Add(trustee);
                    }
                }
            }
            // Two threads missing the same trustee may both fetch it; the later write simply
            // overwrites the cached flag. FetchAutoMappings must return flags in the same order as
            // missingTrustees, with at least as many entries.
            if (missingTrustees != null)
            {
                bool[] autoMappings;
                lock (loader)
                {
                    autoMappings = loader.FetchAutoMappings(missingTrustees);
                }
                lock (autoMappingCache)
                {
                    for (int i = 0; i < missingTrustees.Count; i++)
                    {
                        autoMappingCache[missingTrustees[i]] = autoMappings[i];
                    }
                }
            }
            bool[] result = new bool[trustees.Count];
            lock (autoMappingCache)
            {
                for (int i = 0; i < trustees.Count; i++)
                {
                    bool mapped;
                    if (!autoMappingCache.TryGetValue(trustees[i], out mapped))
                    {
                        mapped = false;
                    }
                    result[i] = mapped;
                }
            }
            return result;
        }
    }
}
