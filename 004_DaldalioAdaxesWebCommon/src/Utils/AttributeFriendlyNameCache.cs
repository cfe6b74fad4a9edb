/*
 * Keeps per-language snapshots of attribute friendly names fetched from the nearest service,
 * shared across callers under a single lock. Each GetItem call reads the service's change counter
 * for friendly names and clears every snapshot when it differs from the last one seen. It then
 * returns the snapshot for the current culture's three-letter language, loading it on demand, or
 * falls back to a snapshot for the default language. Service calls are made outside the lock, so
 * two threads may load the same language at once, and the later write replaces the earlier.
 */
using System;
using Daldalio.Adaxes.Web.Common.Core;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management;
using System.Globalization;

namespace Daldalio.Adaxes.Web.Common.Utils {
    public class AttributeFriendlyNameCache : IAttributeFriendlyNameCache {
        
        const string DefaultLanguage = "eng";

        public AttributeFriendlyNameCache(Core.IAdaxesServiceProvider serviceProvider) {
            
            if (serviceProvider == null) {
                throw new ArgumentNullException("serviceProvider");
            }

            this.serviceProvider = serviceProvider;
        }

        public AttributeFriendlyNameCacheItem GetItem() {

            var currentService = serviceProvider.GetNearestService();

            var currenyLanguage = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;

            bool needToGetCurItem = false;

            var usn = currentService.GetAttributeFriendlyNamesUsnChanged();
            
            lock(syncRoot) {

                // Any change in the counter drops all languages, not only the current one, so each
                // is reloaded on its next request.
                if (this.lastKnownUsnChanged != usn) {

                    this.items.Clear();
                    this.lastKnownUsnChanged = usn;
                }

                AttributeFriendlyNameCacheItem currentItem;
                if (this.items.TryGetValue(currenyLanguage, out currentItem)) {

                    // A stored null marks a language the service returned nothing for. The code
                    // then skips reloading and goes straight to the default-language fallback
                    // until the counter changes.
                    if (currentItem != null) {
                        return currentItem;
                    }
                }
                else {
                    needToGetCurItem = true;
                }
            }

            if (needToGetCurItem) {

                var friendlyNamesArray = currentService.GetAttributeFriendlyNames(currenyLanguage);

                AttributeFriendlyNameCacheItem curItem = null;
                if (friendlyNamesArray != null) {

                    curItem = new AttributeFriendlyNameCacheItem(currenyLanguage, friendlyNamesArray, usn);
                }

                lock(syncRoot) {
                    this.items[currenyLanguage] = curItem;
                }

                if (curItem != null) {

                    return curItem;
                } 
            }

            lock(syncRoot) {
                AttributeFriendlyNameCacheItem defaultItem;
                if (this.items.TryGetValue(DefaultLanguage, out defaultItem)) {
                    return defaultItem;
                }
            }

            var defaultNamesArray = currentService.GetAttributeFriendlyNames(DefaultLanguage);

            if (defaultNamesArray == null) {

                // A null result for the default language is replaced by an empty array, so the
                // fallback item can still be built and cached.
                defaultNamesArray = new IAdmAttributeFriendlyNames[0];
            }

            lock(syncRoot) {

                var newDefaultItem = new AttributeFriendlyNameCacheItem(DefaultLanguage, defaultNamesArray, usn);
                this.items[DefaultLanguage] = newDefaultItem;

                return newDefaultItem;
            }
        }
        
        private readonly Object syncRoot = new Object();
        private Dictionary<string, AttributeFriendlyNameCacheItem> items = new Dictionary<string,AttributeFriendlyNameCacheItem>(StringComparer.OrdinalIgnoreCase);

        private long lastKnownUsnChanged;
        private Core.IAdaxesServiceProvider serviceProvider;
    }
}
