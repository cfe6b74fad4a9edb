/*
 * Represents a logon session tied to a SAML session key and decides when it counts as expired. The
 * session stays live only while the SamlSessionsStorage passed in still resolves the key. A
 * per-user directory list kept by ExpiredSamlSessionsStorage can also end it, but that list is
 * read at most once a minute per instance. When a mark is found, IsExpired clears the mark and
 * drops the key from the storage in the same call.
 */
using System;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi
{
    internal class AdmSamlLogonSession : AdmLogonSession
    {
        public AdmSamlLogonSession(IClientLogonSession innerSession, string sessionKey, string configurationName, SamlSessionsStorage samlSessionsStorage)
            : base(innerSession)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(sessionKey, nameof(sessionKey));
            ExceptionHelper.ThrowIfNullOrEmpty(configurationName, nameof(configurationName));
            ExceptionHelper.ThrowIfNull(samlSessionsStorage, nameof(samlSessionsStorage));

            this.sessionKey = sessionKey;
            this.configurationName = configurationName;

            this.samlSessionsStorage = samlSessionsStorage;
            // The object bound from the inner session is the directory object whose extending
            // object holds the expired-key list. The inner session therefore has to be able to
            // bind before any mark can be read or cleared.
            AdmObject rootObject = (AdmObject)(object)innerSession.BindToObject();

            expiredSamlSessionsStorage = new ExpiredSamlSessionsStorage(rootObject);

            // SamlAuthenticationLogonSession is temporary marked as expired after user login under the Saml client
            // remove this mark here
            expiredSamlSessionsStorage.RemoveMark(this.sessionKey);
        }


        public String ConfigurationName => configurationName;

        /// <summary>
        /// A key missing from samlSessionsStorage means expired without touching the directory. The
        /// key can be missing because it was removed or because its weakly held entry was
        /// collected.
        /// </summary>
        public override Boolean IsExpired()
        {
            if (!samlSessionsStorage.IsSessionExist(sessionKey))
            {
                return true;
            }

            if (IsSessionMarkedAsExpired())
            {
                // the underlying saml session is marked as expired, we can remove and invalidate it immediately
                expiredSamlSessionsStorage.RemoveMark(sessionKey);
                samlSessionsStorage.RemoveSession(sessionKey);
                return true;
            }

            return false;
        }

        private Boolean IsSessionMarkedAsExpired()
        {
            if (!IsNeedToCheckExtendingData())
            {
                return false;
            }

            if (!expiredSamlSessionsStorage.IsMarkedAsExpired(sessionKey))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Throttles directory reads: this returns true at most once per checkDelay window and
        /// stores the current time as the start of the next window. The stamp starts at zero ticks,
        /// so the first call always passes. Example: with a check stored at 10:00:00, a call at
        /// 10:00:30 sees 10:01:00 later than now and returns false, while a call at 10:01:05 stores
        /// 10:01:05 and returns true.
        /// </summary>
        private Boolean IsNeedToCheckExtendingData()
        {
            Int64 lastExtendingDataCheckTimeTicksTemp =
                System.Threading.Interlocked.Read(ref lastExtendingDataCheckTimeTicks);
            DateTime now = DateTime.Now;

            if (new DateTime(lastExtendingDataCheckTimeTicksTemp) + checkDelay > now)
            {
                return false;
            }

            // Interlocked read and compare-exchange keep the 64-bit stamp consistent across
            // threads. If another thread changed the stamp after the read, the loop re-reads it
            // and retries with a fresh time. The method still returns true once its own time is
            // stored.
            while (System.Threading.Interlocked.CompareExchange(ref lastExtendingDataCheckTimeTicks, now.Ticks,
                lastExtendingDataCheckTimeTicksTemp) != lastExtendingDataCheckTimeTicksTemp)
            {
                lastExtendingDataCheckTimeTicksTemp =
                    System.Threading.Interlocked.Read(ref lastExtendingDataCheckTimeTicks);
                now = DateTime.Now;
            }

            return true;
        }


        private readonly String sessionKey;
        private readonly String configurationName;

        private readonly SamlSessionsStorage samlSessionsStorage;

        private readonly ExpiredSamlSessionsStorage expiredSamlSessionsStorage;

        private readonly TimeSpan checkDelay = TimeSpan.FromMinutes(1);
        private Int64 lastExtendingDataCheckTimeTicks;
    }
}
