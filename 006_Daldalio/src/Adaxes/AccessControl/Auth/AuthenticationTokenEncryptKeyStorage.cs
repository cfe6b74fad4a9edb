/*
 * Keeps a rolling window of previous, current and next encryption keys for this service instance
 * in replicated secure storage. It also caches keys by service id and version for decryption. Init
 * must run before GetKeyToEncrypt or GetKeyToDecrypt, which otherwise throw
 * InvalidOperationException. A one-shot timer fires just after the current key expires and rotates
 * the window. GetKeyToEncrypt also rotates inline if it finds an expired key first. syncRoot
 * guards encryptKeys, decryptKeyMap and timer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal sealed class AuthenticationTokenEncryptKeyStorage : IAuthenticationTokenEncryptKeyStorage, IDisposable
    {
        private const string defaultSecureStoreCategory = "AuthTokenKeys";
        /// <summary>
        /// A key encrypts for one lifetime and can still decrypt for one more, because
        /// canBeDeletedAt is expiresAt plus this lifetime.
        /// </summary>
        private static readonly TimeSpan defaultKeyLifetime = TimeSpan.FromDays(7);
        /// <summary>
        /// Timer intervals are clamped to this value. When an expiry lies further away, the timer
        /// fires early and its action only reschedules.
        /// </summary>
        private static readonly TimeSpan maxTimerInterval = TimeSpan.FromMilliseconds(uint.MaxValue - 1);

        private static AuthenticationTokenEncryptKeyStorage instance;
        private static readonly object instanceSyncRoot = new object();

        private readonly object syncRoot = new object();
        private readonly string secureStoreCategory;
        private readonly Guid currentServiceId;
        private readonly TimeSpan keyLifetime;
        private readonly ITimerFactory timerFactory;

        /// <summary>
        /// This field and decryptKeyMap stay null until Init runs.
        /// </summary>
        private EncryptKeys encryptKeys;
        private Dictionary<DecryptKeyId, AuthenticationTokenEncryptKey> decryptKeyMap;
        private IDisposable timer;

        internal AuthenticationTokenEncryptKeyStorage(string secureStoreCategory,
            Guid currentServiceId, TimeSpan keyLifetime, ITimerFactory timerFactory)
        {
            this.secureStoreCategory = secureStoreCategory;
            this.currentServiceId = currentServiceId;
            this.keyLifetime = keyLifetime;
            this.timerFactory = timerFactory;
        }

        /// <summary>
        /// Returns null when no usable key exists. A cached key past its deletion time is evicted
        /// and null is returned.
        /// </summary>
        public AuthenticationTokenEncryptKey GetKeyToDecrypt(Guid serviceId, byte version)
        {
            var keyId = new DecryptKeyId(serviceId, version);

            lock (syncRoot)
            {
                if (decryptKeyMap == null)
                {
                    throw new InvalidOperationException(Strings.ErrorObjectIsNotInitialized);
                }

                if (decryptKeyMap.TryGetValue(keyId, out var decryptKeyFromMap))
                {
                    if (decryptKeyFromMap.CanBeDeleted())
                    {
                        decryptKeyMap.Remove(keyId);
                        return null;
                    }
                    return decryptKeyFromMap;
                }
            }

            // On a cache miss the key is read from storage outside the lock. It may belong to
            // another service, since Init loads only this service's keys.
            var key = ReadKey(serviceId, version);
            if (key == null || key.CanBeDeleted())
            {
                return null;
            }

            lock (syncRoot)
            {
                // Another thread may have cached the same key meanwhile, so an existing entry is
                // kept. This caller still gets its own freshly read instance.
                if (!decryptKeyMap.ContainsKey(keyId))
                {
                    decryptKeyMap.Add(keyId, key);
                }
            }

            return key;
        }

        public AuthenticationTokenEncryptKey GetKeyToEncrypt()
        {
            lock (syncRoot)
            {
                if (encryptKeys == null)
                {
                    throw new InvalidOperationException(Strings.ErrorObjectIsNotInitialized);
                }

                if (!encryptKeys.CurrentKey.IsExpired())
                {
                    return encryptKeys.CurrentKey;
                }

                // Rotates here when the timer has not yet done so, so an expired key is never
                // returned.
                SwitchToNextEncryptKeyUnsafe();
                return encryptKeys.CurrentKey;
            }
        }

        public void Dispose()
        {
            lock (syncRoot)
            {
                // Nulling the timer also makes a pending GenerateNextKeyTimerAction return without
                // rescheduling.
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        /// <summary>
        /// Lazily builds one shared instance with double-checked locking. It does not call Init.
        /// </summary>
        public static AuthenticationTokenEncryptKeyStorage Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            var newInstance = new AuthenticationTokenEncryptKeyStorage(defaultSecureStoreCategory,
                                Backend.BackendInfo.Instance.ServiceInstanceId, defaultKeyLifetime, new TimerFactory());
                            Initializer.ServiceShuttingDown += (sender, args) =>
                            {
                                newInstance.Dispose();
                            };

                            // The barrier makes the constructor's writes visible before other
                            // threads can see the published reference.
                            Thread.MemoryBarrier();
                            instance = newInstance;
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// An immutable snapshot that is replaced whole on each rotation.
        /// </summary>
        sealed class EncryptKeys
        {
            public EncryptKeys(AuthenticationTokenEncryptKey nextKey,
                AuthenticationTokenEncryptKey currentKey,
                AuthenticationTokenEncryptKey prevKey)
            {
                this.nextKey = nextKey;
                this.currentKey = currentKey;
                this.prevKey = prevKey;
            }

            public AuthenticationTokenEncryptKey NextKey => nextKey;
            public AuthenticationTokenEncryptKey CurrentKey => currentKey;
            public AuthenticationTokenEncryptKey PrevKey => prevKey;

            private readonly AuthenticationTokenEncryptKey nextKey;
            private readonly AuthenticationTokenEncryptKey currentKey;
            private readonly AuthenticationTokenEncryptKey prevKey;
        }

        sealed class EncryptKeysBuilder
        {
            public AuthenticationTokenEncryptKey NextKey { get; set; }
            public AuthenticationTokenEncryptKey CurrentKey { get; set; }
            public AuthenticationTokenEncryptKey PrevKey { get; private set; }

            /// <summary>
            /// Sorts keys by ExpiresAt and makes the first not yet expired key current, with its
            /// neighbours as previous and next. For example, with expiries on days 1, 8 and 15 and
            /// now day 3, i = 1 gives current day 8, previous day 1 and next day 15.
            /// </summary>
            public void SetKeys(IEnumerable<AuthenticationTokenEncryptKey> keys)
            {
                AuthenticationTokenEncryptKey[] sortedKeys = keys.ToArray();

                if (sortedKeys.Length == 0)
                {
                    return;
                }

                Array.Sort(sortedKeys, (x, y) => x.ExpiresAt.CompareTo(y.ExpiresAt));

                DateTime now = DateTime.Now;
                int i = 0;
                for (; i < sortedKeys.Length; i++)
                {
                    AuthenticationTokenEncryptKey key = sortedKeys[i];
                    if (key.ExpiresAt >= now)
                    {
                        this.CurrentKey = key;
                        break;
                    }
                }

                // If every key has expired, the loop ends with i equal to the length. CurrentKey
                // and NextKey stay null and PrevKey becomes the latest key.
                if (i > 0)
                {
                    this.PrevKey = sortedKeys[i - 1];
                }

                if (i < sortedKeys.Length - 1)
                {
                    var nextKeyPos = i + 1;
                    this.NextKey = sortedKeys[nextKeyPos];
                }
            }
        }

        /// <summary>
        /// Loads every entry in the category. Unreadable entries are deleted at once; entries past
        /// their deletion time are deleted after the loop. Only this service's keys are used to
        /// fill the window. Missing current or next keys are generated and written, the decrypt
        /// cache is seeded, and the rotation timer starts.
        /// </summary>
        public void Init()
        {
            IDictionary<string, ReplicableSecureStorageData> keys = ReplicableSecureStorage.GetAllCategoryData(
                this.secureStoreCategory);

            List<AuthenticationTokenEncryptKey> serviceKeys = new List<AuthenticationTokenEncryptKey>();
            List<string> keysToDelete = new List<string>();
            foreach (KeyValuePair<string, ReplicableSecureStorageData> secureStoreItem in keys)
            {
                // Entries with no value are skipped and left in storage.
                if (secureStoreItem.Value?.Value != null)
                {
                    AuthenticationTokenEncryptKey key =
                        AuthenticationTokenEncryptKey.ReadFromByteArray(secureStoreItem.Value.Value);
                    if (key == null)
                    {
                        ReplicableSecureStorage.DeleteData(this.secureStoreCategory, secureStoreItem.Key);
                        continue;
                    }

                    if (key.CanBeDeleted())
                    {
                        keysToDelete.Add(secureStoreItem.Key);
                        continue;
                    }

                    if (key.ServiceId == this.currentServiceId)
                    {
                        serviceKeys.Add(key);
                    }
                }
            }

            foreach (var keyToDelete in keysToDelete)
            {
                ReplicableSecureStorage.DeleteData(this.secureStoreCategory, keyToDelete);
            }

            var encryptKays = new EncryptKeysBuilder();
            encryptKays.SetKeys(serviceKeys);

            if (encryptKays.CurrentKey == null)
            {
                // With no previous key, version 0 is passed, so the first key gets version 1. A
                // new current key starts now.
                encryptKays.CurrentKey = GenerateNewKey(encryptKays.PrevKey?.Version ?? (byte)0,
                    DateTime.Now);
                this.WriteKey(encryptKays.CurrentKey);
            }

            if (encryptKays.NextKey == null)
            {
                // The next key starts where the current one expires, so the keys chain without a
                // gap.
                encryptKays.NextKey = GenerateNewKey(encryptKays.CurrentKey.Version,
                    encryptKays.CurrentKey.ExpiresAt);
                this.WriteKey(encryptKays.NextKey);
            }

            this.encryptKeys = new EncryptKeys(encryptKays.NextKey, encryptKays.CurrentKey, encryptKays.PrevKey);

            this.decryptKeyMap = new Dictionary<DecryptKeyId, AuthenticationTokenEncryptKey>();
            // The next key is not cached for decryption until it becomes current.
            if (this.encryptKeys.PrevKey != null)
            {
                this.decryptKeyMap.Add(new DecryptKeyId(this.encryptKeys.PrevKey.ServiceId,
                        this.encryptKeys.PrevKey.Version), this.encryptKeys.PrevKey);
            }

            this.decryptKeyMap.Add(new DecryptKeyId(this.encryptKeys.CurrentKey.ServiceId,
                this.encryptKeys.CurrentKey.Version), this.encryptKeys.CurrentKey);

            this.timer = CreateGenerateNextKeyTimer(this.encryptKeys);
        }

        private AuthenticationTokenEncryptKey ReadKey(Guid serviceId, byte version)
        {
            string storeId = GetStoreId(serviceId, version);
            ReplicableSecureStorageData data = ReplicableSecureStorage.GetData(secureStoreCategory, storeId);
            if (data == null)
            {
                return null;
            }

            return AuthenticationTokenEncryptKey.ReadFromByteArray(data.Value);
        }

        private void WriteKey(AuthenticationTokenEncryptKey key)
        {
            string storeId = GetStoreId(key.ServiceId, key.Version);
            ReplicableSecureStorage.SetData(secureStoreCategory, storeId, key.ToByteArray());
        }

        private void DeleteKey(AuthenticationTokenEncryptKey keyToDelete)
        {
            string storeId = GetStoreId(keyToDelete.ServiceId, keyToDelete.Version);
            ReplicableSecureStorage.DeleteData(secureStoreCategory, storeId);
        }

        /// <summary>
        /// Produces the GUID in "D" form, a colon, then the decimal version, so version 3 ends in
        /// ":3".
        /// </summary>
        private static string GetStoreId(Guid serviceId, byte version) =>
            $"{serviceId.ToString("D", CultureInfo.InvariantCulture)}:{version.ToString(CultureInfo.InvariantCulture)}";

        /// <summary>
        /// For start day 0 and a seven-day lifetime, the key expires on day 7 and can be deleted on
        /// day 14.
        /// </summary>
        private AuthenticationTokenEncryptKey GenerateNewKey(byte prevVersion, DateTime startTime)
        {
            DateTime expiresAt = startTime.Add(this.keyLifetime);
            DateTime canBeDeletedAt = expiresAt.Add(this.keyLifetime);

            return AuthenticationTokenEncryptKey.GenerateNew(this.currentServiceId, prevVersion,
                expiresAt, canBeDeletedAt);
        }

        /// <summary>
        /// Gives value equality over service id and version, so the pair works as a dictionary key.
        /// </summary>
        readonly struct DecryptKeyId
        {
            public DecryptKeyId(Guid serviceId, byte version)
            {
                this.serviceId = serviceId;
                this.version = version;
            }

            private readonly Guid serviceId;
            private readonly byte version;

            public override bool Equals(object obj)
            {
                if (obj is DecryptKeyId key)
                {
                    return this.Equals(key);
                }
                return false;
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return (this.serviceId.GetHashCode() * 397) ^ this.version.GetHashCode();
                }
            }

            public static bool operator ==(DecryptKeyId left, DecryptKeyId right) => left.Equals(right);

            public static bool operator !=(DecryptKeyId left, DecryptKeyId right) => !left.Equals(right);

            private bool Equals(DecryptKeyId other) =>
                serviceId.Equals(other.serviceId) && this.version == other.version;
        }

        /// <summary>
        /// Aims one second past the current key's expiry. A time already past becomes 1 ms, so
        /// rotation still happens promptly.
        /// </summary>
        private IDisposable CreateGenerateNextKeyTimer(EncryptKeys encryptKeysArg)
        {
            var nextKeyGenerationTime = encryptKeysArg.CurrentKey.ExpiresAt.AddSeconds(1);
            var interval = nextKeyGenerationTime.Subtract(DateTime.Now);
            if (interval < TimeSpan.Zero)
            {
                interval = TimeSpan.FromMilliseconds(1);
            }

            if (maxTimerInterval < interval)
            {
                interval = maxTimerInterval;
            }

            return timerFactory.Create(GenerateNextKeyTimerAction, interval, false);
        }

        /// <summary>
        /// Runs as a one-shot: it disposes its own timer, rotates only if the current key really
        /// expired, then schedules the next run from the possibly new current key.
        /// </summary>
        private void GenerateNextKeyTimerAction()
        {
            lock (syncRoot)
            {
                if (timer == null)
                {
                    return;
                }

                timer.Dispose();
                timer = null;

                if (encryptKeys.CurrentKey.IsExpired())
                {
                    SwitchToNextEncryptKeyUnsafe();
                }

                timer = CreateGenerateNextKeyTimer(encryptKeys);
            }
        }

        /// <summary>
        /// The caller must hold syncRoot. The window shifts by one: previous v1, current v2, next
        /// v3 become previous v2, current v3, next v4. With chained keys, the old previous key's
        /// deletion time equals the outgoing current key's expiry, so it is due for removal here.
        /// </summary>
        private void SwitchToNextEncryptKeyUnsafe()
        {
            // We should not hold old encrypt keys longer than two key lifetimes.
            if (encryptKeys.PrevKey != null)
            {
                decryptKeyMap.Remove(new DecryptKeyId(encryptKeys.PrevKey.ServiceId, encryptKeys.PrevKey.Version));
                this.DeleteKey(encryptKeys.PrevKey);
            }

            AuthenticationTokenEncryptKey newNextKey = this.GenerateNewKey(encryptKeys.NextKey.Version,
                encryptKeys.NextKey.ExpiresAt);
            this.WriteKey(newNextKey);

            encryptKeys = new EncryptKeys(newNextKey, encryptKeys.NextKey, encryptKeys.CurrentKey);
            // The indexer overwrites, so an entry already cached by GetKeyToDecrypt does not cause
            // a duplicate-key exception.
            decryptKeyMap[new DecryptKeyId(encryptKeys.CurrentKey.ServiceId, encryptKeys.CurrentKey.Version)] =
                encryptKeys.CurrentKey;
        }
    }
}
