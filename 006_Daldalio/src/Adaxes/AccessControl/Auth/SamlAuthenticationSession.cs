/*
 * Tracks SAML authentication sessions in memory and decides whether each one has expired. The
 * tracker groups sessions by key string into holders kept in a TempItemContainer. Each holder
 * keeps only weak references, so a session that nothing else references drops out, and a holder
 * with no live sessions reports itself expired. A session knows its tracker through TrackedBy,
 * which AddSession sets and RemoveSession or NotifyRemove clears, and a session with no tracker
 * counts as expired. When a persistence object is supplied, the session also checks a persisted
 * expiration mark, cached for one minute, and unregisters itself once it sees that mark.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Stores expiration marks per session key; in this file only IsSessionMarkedExpired is called,
    /// by CrossServiceSessionExpireTracker.
    /// </summary>
    internal interface ISamlSessionExpirationPersist
    {
        bool IsSessionMarkedExpired(SamlAuthenticationSessionKey sessionKey);

        void MarkSessionExpired(SamlAuthenticationSessionKey sessionKey);

        void CleanupExpirationMark(SamlAuthenticationSessionKey sessionKey);
    }

    internal sealed class SamlAuthSessionExpirationTracker : IDisposable
    {
        /// <summary>
        /// Passed to the container as its cleanup interval.
        /// </summary>
        private static readonly TimeSpan defaultCleanupInterval = TimeSpan.FromMinutes(1);
        private TempItemContainer<SamlAuthSessionsHolder> container;
        /// <summary>
        /// Caches, for five minutes at a time, whether the configuration set has more than one
        /// instance.
        /// </summary>
        private MultiServerConfigurationSetValueCache multiServerConfigurationSetValueCache;

        public SamlAuthSessionExpirationTracker()
        {
            container = new TempItemContainer<SamlAuthSessionsHolder>(
                defaultCleanupInterval);

            multiServerConfigurationSetValueCache = new MultiServerConfigurationSetValueCache(TimeSpan.FromMinutes(5));
        }

        public void Dispose()
        {
            container.Dispose();
        }

        public void Register(SamlAuthenticationSession session)
        {
            // GetOrAdd can return a holder already stored under the same key string, and the
            // session is added to whichever holder comes back, so all sessions that share a key
            // share one holder.
            var holder = new SamlAuthSessionsHolder(this, session.Key);
            holder = container.GetOrAdd(holder);
            holder.AddSession(session);
        }

        public void Unregister(SamlAuthenticationSessionKey sessionKey)
        {
            // Drops the whole holder, and with it every session registered under this key.
            container.Remove(sessionKey.ToString());
        }

        public void Unregister(SamlAuthenticationSession session)
        {
            // Removes only this session instance; the holder stays in the container even when it
            // becomes empty, and IsExpired then reports it as expired.
            SamlAuthSessionsHolder holder;
            if (container.TryGet(session.Key.ToString(), out holder))
            {
                holder.RemoveSession(session);
            }
        }

        public SamlAuthenticationSession[] GetSessions(SamlAuthenticationSessionKey sessionKey)
        {
            // Returns null when there is no holder for the key, and an empty array when the holder
            // exists but all its sessions have been collected.
            SamlAuthSessionsHolder holder;
            if (container.TryGet(sessionKey.ToString(), out holder))
            {
                return holder.GetAll();
            }
            return null;
        }

        public bool IsMultiServiceConfigurationSet()
        {
            return multiServerConfigurationSetValueCache.GetValue();
        }

        private class SamlAuthSessionsHolder : ITempItemHolder, ITempItemOnRemove
        {
            /// <summary>
            /// The weak references let sessions be garbage-collected while still registered; the
            /// sessions list is also the lock object for every member that touches it.
            /// </summary>
            private readonly SamlAuthSessionExpirationTracker owner;
            private readonly List<System.WeakReference<SamlAuthenticationSession>> sessions;
            private readonly SamlAuthenticationSessionKey sessionKey;

            public SamlAuthSessionsHolder(SamlAuthSessionExpirationTracker owner, SamlAuthenticationSessionKey sessionKey)
            {
                this.owner = owner;
                this.sessions = new List<System.WeakReference<SamlAuthenticationSession>>(1);
                this.sessionKey = sessionKey;
            }

            /// <summary>
            /// True when no weak reference still has a live target, which includes an empty list; a
            /// single live session keeps the holder alive.
            /// </summary>
            public bool IsExpired
            {
                get
                {
                    lock (sessions)
                    {
                        foreach (var sessionReference in sessions)
                        {
                            SamlAuthenticationSession session;
                            // if any alive ref session is active return false
                            if (sessionReference.TryGetTarget(out session))
                                return false;
                        }
                    }
                    return true;
                }
            }

            public string Key
            {
                get { return sessionKey.ToString(); }
            }

            /// <summary>
            /// Clears TrackedBy on every session that is still alive, so that their
            /// IsSessionExpired reports true once the holder leaves the container.
            /// </summary>
            public void NotifyRemove()
            {
                lock (sessions)
                {
                    foreach (var sessionReference in sessions)
                    {
                        SamlAuthenticationSession session;
                        if (sessionReference.TryGetTarget(out session))
                        {
                            session.TrackedBy = null;
                        }
                    }
                }
            }

            public void AddSession(SamlAuthenticationSession session)
            {
                lock (sessions)
                {
                    sessions.Add(new System.WeakReference<SamlAuthenticationSession>(session));
                    // Setting TrackedBy under the same lock keeps the list and the session's
                    // back-reference in step.
                    session.TrackedBy = owner;
                }
            }

            /// <summary>
            /// Matches by reference, so only this exact instance is removed; dead references stay
            /// in the list.
            /// </summary>
            public void RemoveSession(SamlAuthenticationSession session)
            {
                lock (sessions)
                {
                    for (int i = 0; i < sessions.Count; i++)
                    {
                        SamlAuthenticationSession currentSession;
                        if (sessions[i].TryGetTarget(out currentSession)
                            && ReferenceEquals(session, currentSession))
                        {
                            sessions.RemoveAt(i);
                            session.TrackedBy = null;
                        }
                    }
                }
            }

            /// <summary>
            /// Copies the live targets under the lock and builds the array after releasing it, so
            /// callers can enumerate the result without holding the lock.
            /// </summary>
            public SamlAuthenticationSession[] GetAll()
            {
                List<SamlAuthenticationSession> targets = new List<SamlAuthenticationSession>();
                lock (sessions)
                {
                    for (int i = 0; i < sessions.Count; i++)
                    {
                        SamlAuthenticationSession target;
                        if (sessions[i].TryGetTarget(out target))
                        {
                            targets.Add(target);
                        }
                    }
                }
                return targets.ToArray();
            }
        }

        /// <summary>
        /// Example with the five-minute lifetime: a check at 12:00 serves later calls from the
        /// cached value; the comparison is strict, so a call at exactly 12:05:00 still uses the
        /// cached value and the first call after that queries again. The first call always queries,
        /// because lastCheckDate starts at DateTime.MinValue. Local time is used.
        /// </summary>
        private class MultiServerConfigurationSetValueCache
        {
            private bool value;
            private DateTime lastCheckDate;
            private TimeSpan cacheValidityLifeTime;

            public MultiServerConfigurationSetValueCache(TimeSpan cacheValidityLifeTime)
            {
                this.cacheValidityLifeTime = cacheValidityLifeTime;
            }

            public bool GetValue()
            {
                lock (this)
                {
                    if (lastCheckDate == DateTime.MinValue || DateTime.Now.Subtract(lastCheckDate) > cacheValidityLifeTime)
                    {
                        value = BackendInfo.Current.AdamInstance.ConfigurationSet.FindInstances().Count > 1;
                        lastCheckDate = DateTime.Now;
                    }
                    return value;
                }
            }
        }
    }

    /// <summary>
    /// A session whose lifetime depends on its registration with a tracker and, optionally, on a
    /// persisted expiration mark.
    /// </summary>
    internal class SamlAuthenticationSession : ILogonSessionLifetimeRestrictor
    {
        private readonly SamlAuthenticationSessionKey key;
        private readonly string appName;
        private readonly CrossServiceSessionExpireTracker crossServiceTracker;
        /// <summary>
        /// Volatile, because tracker holders write it and IsSessionExpired reads it without a
        /// shared lock.
        /// </summary>
        private volatile SamlAuthSessionExpirationTracker trackedBy;

        public SamlAuthenticationSession(
            SamlAuthenticationSessionKey key,
            string appName,
            ISamlSessionExpirationPersist samlSessionExpirationPersist)
        {
            this.appName = appName;
            this.key = key;
            // Without a persistence object, no cross-service check is made and expiry depends only
            // on TrackedBy.
            if (samlSessionExpirationPersist != null)
            {
                crossServiceTracker = new CrossServiceSessionExpireTracker(
                    key,
                    samlSessionExpirationPersist,
                    TimeSpan.FromMinutes(1));
            }
        }

        public bool IsSessionExpired()
        {
            // Reads the field once into a local, so a concurrent reset to null between the check
            // and Unregister cannot cause a null dereference.
            SamlAuthSessionExpirationTracker tracker = trackedBy;
            if (tracker == null)
                return true;

            // if only one server only use local privilege tracker
            if (crossServiceTracker == null)
            {
                return false;
            }

            // if several servers
            if (crossServiceTracker.IsExpired())
            {
                // Unregistering clears TrackedBy, so later calls return true from the null check
                // without querying the persisted mark again.
                tracker.Unregister(this);
                return true;
            }

            return false;
        }

        public string AppName
        {
            get { return appName; }
        }

        public SamlAuthenticationSessionKey Key
        {
            get { return key; }
        }

        public SamlAuthSessionExpirationTracker TrackedBy
        {
            get { return trackedBy; }
            set { trackedBy = value; }
        }

        /// <summary>
        /// Caches the persisted mark for the given interval (one minute here), so a mark set
        /// elsewhere can take up to about that long to be seen; a later query can also return false
        /// again once the mark is gone.
        /// </summary>
        private class CrossServiceSessionExpireTracker
        {
            private readonly SamlAuthenticationSessionKey sessionKey;
            private readonly ISamlSessionExpirationPersist samlSessionExpirationPersist;
            private readonly TimeSpan cacheValidityInterval;
            private DateTime lastCheckTime;
            private bool value;

            public CrossServiceSessionExpireTracker(
                SamlAuthenticationSessionKey sessionKey,
                ISamlSessionExpirationPersist samlSessionExpirationPersist,
                TimeSpan cacheValidityInterval)
            {
                this.sessionKey = sessionKey;
                this.samlSessionExpirationPersist = samlSessionExpirationPersist;
                this.cacheValidityInterval = cacheValidityInterval;
            }

            public bool IsExpired()
            {
                lock (this)
                {
                    if (lastCheckTime == DateTime.MinValue || DateTime.Now.Subtract(lastCheckTime) > cacheValidityInterval)
                    {
                        value = samlSessionExpirationPersist.IsSessionMarkedExpired(sessionKey);
                        lastCheckTime = DateTime.Now;
                    }
                    return value;
                }
            }
        }
    }
}
