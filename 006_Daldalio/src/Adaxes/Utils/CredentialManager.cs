/*
 * Keeps network credentials in memory under typed keys, and loads and saves them through the
 * shared credential storage under the name a subclass supplies. Startup must run before any access
 * through Items, which throws until then and again after Shutdown. Keys become strings only when
 * they cross into storage, using the subclass conversions.
 */
using System;
using System.Collections.Generic;
using System.Net;

using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.Utils {
    internal abstract class CredentialManager<TKey> {
        private Boolean initialized;
        private Dictionary<TKey, NetworkCredential> items;

        protected abstract String Name { get; }
        protected abstract IEqualityComparer<TKey> KeyComparer { get; }

        protected abstract TKey ConvertStringToKey(String str);
        protected abstract String ConvertKeyToString(TKey key);

        /// <summary>
        /// Locks on the dictionary itself, the same object the subclasses lock on. Throws if the
        /// manager hasn't been started.
        /// </summary>
        public Int32 CredentialCount {
            get {
                lock (this.Items) {
                    return this.Items.Count;
                }
            }
        }

        protected IDictionary<TKey, NetworkCredential> Items {
            get {
                this.ThrowIfNotInitialized();
                return this.items;
            }
        }

        /// <summary>
        /// A second call without Shutdown throws. The flag is set only after loading, so a failure
        /// in LoadItems leaves the manager uninitialized.
        /// </summary>
        public virtual void Startup() {
            if (this.initialized) {
                throw new InvalidOperationException(ConfigurationStrings.ErrorObjectIsAlreadyInitialized);
            }
            this.items = new Dictionary<TKey, NetworkCredential>(this.KeyComparer);
            this.LoadItems();
            this.initialized = true;
        }

        /// <summary>
        /// Returns false when the manager isn't started. Otherwise it drops the dictionary, so any
        /// later access through Items throws.
        /// </summary>
        public virtual Boolean Shutdown() {
            if (!this.initialized) {
                return false;
            }
            this.initialized = false;
            this.items = null;
            return true;
        }

        /// <summary>
        /// Uses the field directly because it runs before the initialized flag is set, and Items
        /// would throw. Stored keys that fail to convert are skipped, and when two convert to equal
        /// keys the first one is kept.
        /// </summary>
        protected void LoadItems() {
            foreach (var item in CredentialStorage.Instance.LoadCredentials(this.Name)) {
                TKey key;
                try {
                    key = this.ConvertStringToKey(item.Key);
                } catch (Exception) {
                    continue;
                }
                if (!this.items.ContainsKey(key)) {
                    this.items.Add(key, item.Value);
                }
            }
        }

        /// <summary>
        /// Writes the whole map back under Name. Keys that fail to convert, or that convert to a
        /// string already written, are left out. The derived manager calls this while holding the
        /// lock on Items.
        /// </summary>
        protected void SaveItems() {
            IDictionary<String, NetworkCredential> items = new Dictionary<String, NetworkCredential>(this.items.Count);
            foreach (var item in this.items) {
                String key;
                try {
                    key = this.ConvertKeyToString(item.Key);
                } catch (Exception) {
                    continue;
                }
                if (!items.ContainsKey(key)) {
                    items.Add(key, item.Value);
                }
            }
            CredentialStorage.Instance.SaveCredentials(this.Name, items);
        }

        private void ThrowIfNotInitialized() {
            if (!this.initialized) {
                throw new InvalidOperationException(Strings.ErrorObjectIsNotInitialized);
            }
        }
    }
}
