/*
 * Counts failed logons in memory, keyed by user name, by password and by client host address, so
 * that callers can read per-key counts and the busiest addresses. User names and passwords are
 * never stored as given: each is replaced by an HMAC-SHA256 digest under a random key made once
 * per process. Both kinds of digest share one dictionary, and host addresses have their own. Every
 * read and write locks the dictionary it touches. A one-shot timer periodically drops entries that
 * have not been incremented within the idle lifetime and then re-arms itself. The shared Instance
 * is built from configuration on first use and disposed when the application ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Configuration.BruteForceProtection;

namespace Daldalio.Adaxes.Web.Common
{
    public class BruteForceAttemptsCache : IDisposable
    {
        private static BruteForceAttemptsCache instance;
        private static readonly object instanceSyncRoot = new object();
        /// <summary>
        /// Random per-process key, so the digests in the cache cannot be matched against digests
        /// computed in another process or after a restart.
        /// </summary>
        private static readonly byte[] attemptKeyHashKey = CreateAttemptKeyHashKey();

        /// <summary>
        /// Holds digests of both user names and passwords; one failed logon adds or updates up to
        /// two entries here, or one if the user name and password are the same string.
        /// </summary>
        private Dictionary<String, LoginAttempt> loginAttempts = new Dictionary<String, LoginAttempt>();
        private Dictionary<String, LoginAttempt> hostAddressAttempts = new Dictionary<String, LoginAttempt>();

        // Interval, during which a login attempt is stored in the cache.
        private TimeSpan attemptIdleLifetime;
        // The period cache cleanup is performed after.
        private TimeSpan cleanupPeriod;
        // Timer of a cache cleanup.
        private Timer cleanupTimer;
        private readonly object cleanupTimerSyncRoot = new Object();
        // The number of cached login attempts above which the warning limit is exceeded.
        private int cacheWarningLimit;
        private bool disposed;

        public BruteForceAttemptsCache(int cacheWarningLimit, TimeSpan attemptIdleLifetime, TimeSpan cleanupPeriod)
        {
            this.cacheWarningLimit = cacheWarningLimit;
            this.attemptIdleLifetime = attemptIdleLifetime;
            this.cleanupPeriod = cleanupPeriod;

            // A period of zero makes the timer fire only once; the callback re-arms it after each
            // cleanup, so two cleanups never overlap.
            cleanupTimer = new Timer(
                CleanupTimerCallback, null, this.cleanupPeriod, TimeSpan.Zero);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public static BruteForceAttemptsCache Instance
        {
            get
            {
                // Double-checked lock: the second null test inside the lock stops two threads that
                // both saw null from each building a cache.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            BruteForceProtectionElement bruteForceSection =
                                WebInterfaceSection.ReadOnlyInstance.BruteForceProtection;

                            // The configured lifetime and cleanup period are whole minutes, passed
                            // as the minutes part of a TimeSpan.
                            BruteForceAttemptsCache cache = new BruteForceAttemptsCache(
                                bruteForceSection.InvalidLoginWarningLimit,
                                new TimeSpan(0, bruteForceSection.InvalidAttemptIdleLifetime, 0),
                                new TimeSpan(0, bruteForceSection.InvalidAttemptsCleanupPeriod, 0));

                            // The barrier makes the fully built cache visible to other threads
                            // before the reference is published, so a thread that skips the lock
                            // never sees a half-initialised object.
                            System.Threading.Thread.MemoryBarrier();

                            instance = cache;

                            // Registered only once, inside the lock, so the cache is disposed a
                            // single time when the application ends.
                            Initializer.ApplicationEnd += ApplicationEndHandler;
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Counts user-name and password entries together; host-address entries are not included.
        /// </summary>
        public int Size
        {
            get
            {
                int count;
                lock (loginAttempts)
                {
                    count = loginAttempts.Count;
                }
                return count;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Done under the same lock the callback uses, so a cleanup running at the same
                // moment cannot re-arm a timer that has just been disposed.
                lock (cleanupTimerSyncRoot)
                {
                    if (cleanupTimer != null)
                    {
                        cleanupTimer.Dispose();
                        cleanupTimer = null;
                    }
                }
            }

            disposed = true;
        }

        /// <summary>
        /// Increments the login attempts counter for the specified user account.
        /// </summary>
        public void IncrementCounter(string username, string password, string userHostAddress)
        {
            // Both values are hashed before lookup, so the dictionary keys are digests and never
            // the plain user name or password.
            username = GetAttemptKey(username);
            password = GetAttemptKey(password);
            lock (loginAttempts)
            {
                LoginAttempt userAttempt;
                if (!loginAttempts.TryGetValue(username, out userAttempt))
                {
                    // A new entry starts at zero and is incremented below, so its first recorded
                    // count is 1.
                    userAttempt = new LoginAttempt();
                    loginAttempts.Add(username, userAttempt);
                }

                LoginAttempt passwordAttempt;
                if (!loginAttempts.TryGetValue(password, out passwordAttempt))
                {
                    passwordAttempt = new LoginAttempt();
                    loginAttempts.Add(password, passwordAttempt);
                }

                userAttempt.IncrementAttempt();
                passwordAttempt.IncrementAttempt();
            }

            // Host addresses are used as given, without hashing, and use a separate lock from the
            // login dictionary.
            lock (hostAddressAttempts)
            {
                LoginAttempt hostAddressAttempt;
                if (!hostAddressAttempts.TryGetValue(userHostAddress, out hostAddressAttempt))
                {
                    hostAddressAttempt = new LoginAttempt();
                    hostAddressAttempts.Add(userHostAddress, hostAddressAttempt);
                }

                hostAddressAttempt.IncrementAttempt();
            }
        }

        /// <summary>
        /// Removes invalid logon attempts from the cache for a specified user.
        /// </summary>
        public void ResetCounter(string username, string password)
        {
            username = GetAttemptKey(username);
            password = GetAttemptKey(password);
            lock (loginAttempts)
            {
                loginAttempts.Remove(username);
                loginAttempts.Remove(password);
            }
        }

        /// <summary>
        /// Accepts a plain user name or password and hashes it the same way IncrementCounter does;
        /// an unknown key gives 0.
        /// </summary>
        public int GetAttemptCount(string keyString)
        {
            int attemptCount = 0;
            keyString = GetAttemptKey(keyString);
            lock (loginAttempts)
            {
                LoginAttempt loginAttempt;
                if (loginAttempts.TryGetValue(keyString, out loginAttempt))
                {
                    attemptCount = loginAttempt.AttemptCount;
                }
            }
            return attemptCount;
        }

        /// <returns>true, if the number of cached login attempts is more than the warning limit.</returns>
        public bool WarningLimitExceeded()
        {
            bool result;
            lock (loginAttempts)
            {
                // A strict comparison: with a limit of 1000, exactly 1000 entries gives false and
                // 1001 gives true.
                result = loginAttempts.Count > this.cacheWarningLimit;
            }
            return result;
        }

        public string[] GetMaxAttemptAddresses()
        {
            String[] iPAddresses;
            lock (hostAddressAttempts)
            {
                // Returns at most ten addresses, highest count first; fewer are returned when
                // fewer addresses are cached.
                iPAddresses = (from pair in hostAddressAttempts
                               orderby pair.Value.AttemptCount descending
                               select pair.Key).Take(10).ToArray();
            }
            return iPAddresses;
        }

        private void CleanupTimerCallback(Object state)
        {
            // Entries last incremented before this point are dropped; with a 30-minute idle
            // lifetime, an entry untouched for 31 minutes is removed and one touched 29 minutes
            // ago stays.
            DateTime expirationDate = DateTime.Now.Add(-attemptIdleLifetime);
            try
            {
                RemoveExpiredElement(loginAttempts, expirationDate);
                RemoveExpiredElement(hostAddressAttempts, expirationDate);
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (cleanupTimerSyncRoot)
                {
                    if (cleanupTimer != null)
                    {
                        // Reset cleanup timer.
                        cleanupTimer.Change(cleanupPeriod, TimeSpan.Zero);
                    }
                }
            }
        }

        /// <summary>
        /// Keys are collected first and removed afterwards, because removing from a Dictionary
        /// while enumerating it throws.
        /// </summary>
        private static void RemoveExpiredElement(
            Dictionary<String, LoginAttempt> attempts, DateTime expirationDate)
        {
            lock (attempts)
            {
                List<string> itemsToRemove = new List<String>();
                foreach (var pair in attempts)
                {
                    if (pair.Value.LastAttemptTime < expirationDate)
                    {
                        itemsToRemove.Add(pair.Key);
                    }
                }
                foreach (string username in itemsToRemove)
                {
                    attempts.Remove(username);
                }
            }
        }

        private static void ApplicationEndHandler(Object sender, EventArgs e)
        {
            Instance.Dispose();
        }

        private static byte[] CreateAttemptKeyHashKey()
        {
            var key = new byte[32];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(key);
            }
            return key;
        }

        /// <summary>
        /// Null stays null instead of being hashed; any other string is UTF-8 encoded, hashed with
        /// the per-process key and returned as Base64.
        /// </summary>
        private static string GetAttemptKey(string value)
        {
            if (value == null)
            {
                return null;
            }
            using (var hmac = new HMACSHA256(attemptKeyHashKey))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(value)));
            }
        }

        /// <summary>
        /// Has no locking of its own; its fields are read and changed only while the owning
        /// dictionary is locked.
        /// </summary>
        private class LoginAttempt
        {
            private int attemptCount;
            private DateTime lastAttemptTime;

            public LoginAttempt()
            {
                this.attemptCount = 0;
                this.lastAttemptTime = DateTime.Now;
            }

            public int AttemptCount
            {
                get { return attemptCount; }
            }

            public DateTime LastAttemptTime
            {
                get { return this.lastAttemptTime; }
            }

            public void IncrementAttempt()
            {
                this.attemptCount++;
                // Every increment moves the last-attempt time forward, which keeps a key that is
                // still being attacked from expiring.
                this.lastAttemptTime = DateTime.Now;
            }
        }
    }
}
