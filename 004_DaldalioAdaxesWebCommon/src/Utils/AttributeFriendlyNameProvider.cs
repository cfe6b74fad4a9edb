/*
 * Answers friendly-name lookups by getting a snapshot from the shared cache on first use, then
 * reading every later request from that same snapshot.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Common.Utils {
    public class AttributeFriendlyNameProvider : IAttributeFriendlyNameProvider {
        
        public AttributeFriendlyNameProvider(IAttributeFriendlyNameCache cache) {

            if (cache == null) {
                throw new ArgumentNullException("cache");
            }

            this.cache = cache;
        }

        public long UsnChanged {
            get {
                return this.GetCacheItem().UsnChanged;
            }
        }

        public string GetFriendlyName(string attributeName, string objectType) {
            
            ExceptionHelper.ThrowIfNullOrEmpty(attributeName, "attributeName");
            
            return this.GetCacheItem().GetFriendlyName(attributeName, objectType);
        }

        private AttributeFriendlyNameCacheItem GetCacheItem() {

            // The snapshot is fetched once and kept for this instance's lifetime, so changes the
            // cache picks up afterwards aren't seen through this provider.
            if (this.cacheItem == null) {

                this.cacheItem = cache.GetItem();
            }

            return this.cacheItem;
        }

        private IAttributeFriendlyNameCache cache;
        private AttributeFriendlyNameCacheItem cacheItem;
    }
}
