/*
 * Keeps the list of configuration-set administrators and answers whether a trustee or access token
 * belongs to it. Add and remove calls write through to the wrapped settings manager, then refresh
 * one static ServiceAdminCache that every instance shares. Membership checks read that cache under
 * its lock. The cache is created lazily on first use and holds the default administrator SID plus
 * the SIDs stored on the configuration-set settings object. It reloads only when that object's
 * uSNChanged differs from the last value seen, refreshes on a one-minute one-shot timer, and is
 * disposed when the service shuts down.
 */
using System;

using System.Collections.Generic;
using System.Collections;

using System.Threading;

using System.DirectoryServices.Protocols;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Security.Principal;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Adsi.Utils;

using DirectoryObjectTypeAttribute = Daldalio.Adaxes.Adsi.Metadata.DirectoryObjectTypeAttribute;

using MimeKit;

using BackendStrings = Daldalio.Adaxes.Resources.BackendStrings;

namespace Daldalio.Adaxes.Management
{
    [ProgId("Daldalio.AdmConfigurationSetAdministratorManager")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IAdmConfigurationSetAdministratorManager))]
    [ComVisible(true)]
    public class AdmConfigurationSetAdmistratorManager : AdmMarshalByRefObject, IAdmConfigurationSetAdministratorManager, IAdmConfigurationSetAdministratorManager2
    {
        #region Construction

        
        /// <summary>
        /// Requires a non-null settings manager. Writes go through it, while reads come from the
        /// shared static cache.
        /// </summary>
        internal AdmConfigurationSetAdmistratorManager(IConfigurationSetAdminManager configurationSetSettings)
        {
            if (configurationSetSettings == null)
            {
                throw new ArgumentNullException("configurationSetSettings");
            }
            this.configurationSetSettings = configurationSetSettings;
        }
        #endregion

        #region Public Interface Members

        /// <summary>
        /// Copies the SIDs out of the cache under the lock, then converts each to its binary form
        /// outside the lock. The result is a snapshot: an object array whose elements are byte
        /// arrays.
        /// </summary>
        public object Administrators
        {
            get
            {
                EnsureCache();
                ICollection<Sid> sids;
                lock (cache)
                {
                    sids = cache.GetAdministratorSids();
                }
                object[] result = new object[sids.Count];
                int i = 0;
                foreach (Sid sid in sids)
                {
                    byte[] binSid = new byte[sid.BinaryLength];
                    sid.GetBinaryForm(binSid, 0);
                    result[i++] = binSid;
                }
                return result;
            }
        }

        /// <summary>
        /// Accepts only a byte-array SID; any other type raises a parameter type exception. After
        /// the write, UpdateCache runs so the change can show up without waiting for the timer. The
        /// reload still happens only if uSNChanged on the settings object has moved.
        /// </summary>
        public void AddAdministrator(object trusteeSid)
        {
            if (trusteeSid == null)
            {
                throw new ArgumentNullException("trusteeSid");
            }
            byte[] binSid = trusteeSid as byte[];
            if (binSid == null)
            {
                throw new ParameterTypeExceptionBuilder(typeof(byte[])).CreateException();
            }
            configurationSetSettings.AddAdministrator(binSid);

            //Update Adaxes administrator list
            EnsureCache();
            lock (cache)
            {
                cache.UpdateCache();
            }
        }

        /// <summary>
        /// Refuses to remove the default administrator before anything is written. The refusal is a
        /// DirectoryComException whose HRESULT is built from Win32 code 8245. Otherwise the SID is
        /// removed through the settings manager and the cache is refreshed, as in AddAdministrator.
        /// </summary>
        public void RemoveAdministrator(object trusteeSid)
        {
            if (trusteeSid == null)
            {
                throw new ArgumentNullException("trusteeSid");
            }
            byte[] binSid = trusteeSid as byte[];
            if (binSid == null)
            {
                throw new ParameterTypeExceptionBuilder(typeof(byte[])).CreateException();
            }

            EnsureCache();
            Sid sid = new Sid(binSid, 0);
            if (cache.DefaultAdminSid.Equals(sid))
            {
                throw new DirectoryComException(
                    Daldalio.Adaxes.Utils.ExceptionHelper.FormatMessage(
                        Resources.ManagementStrings.ErrorDefaultAdminCanNotBeRemovedTemplate,
                        Daldalio.Adaxes.Utils.ObjectNameHelper.GetUserDisplayName(sid)),
                    ComHresult.FromWin32(ErrorDsUnwillingToPerform));
            }

            configurationSetSettings.RemoveAdministrator(binSid);

            //Update Adaxes administrator list
            EnsureCache();
            lock (cache)
            {
                cache.UpdateCache();
            }
        }

        /// <summary>
        /// Builds an access token from the SID instead of looking the SID up directly. That way,
        /// membership through global or universal groups counts as well.
        /// </summary>
        public bool IsAdministrator(object trusteeSid)
        {
            if (trusteeSid == null)
            {
                throw new ArgumentNullException("trusteeSid");
            }
            byte[] binSid = trusteeSid as byte[];
            if (!(trusteeSid is byte[]))
            {
                throw new ParameterTypeExceptionBuilder(typeof(byte[])).CreateException();
            }
            Sid sid = new Sid(binSid, 0);
            return IsAdministrator(AccessTokenFactory.Instance.GetAccessToken(sid));
        }

        /// <summary>
        /// Judges the caller of the wrapped settings object. With no client context, a
        /// non-pipelined object gets true, while a pipelined one throws because no caller can be
        /// determined.
        /// </summary>
        public bool AmIAdministrator()
        {
            IAdmObject settingsObject = (IAdmObject)configurationSetSettings;
            if (settingsObject.ObjectInfo.ClientContext == null)
            {
                if (settingsObject.Pipelined)
                {
                    throw new InvalidOperationException(
                        Resources.ManagementStrings.ErrorCanNotDetermineServiceAdmin);
                }
                else
                {
                    return true;
                }
            }
            return IsAdministrator(settingsObject.ObjectInfo.ClientContext.AccessToken);
        }

        /// <summary>
        /// Tries Windows account translation first. If that throws, the exception is swallowed and
        /// the name comes from ObjectNameHelper instead.
        /// </summary>
        public string DefaultAdministratorName
        {
            get
            {
                EnsureCache();
                Sid sid = cache.DefaultAdminSid;
                try
                {
                    return ((NTAccount)sid.Translate(typeof(NTAccount))).ToString();
                }
                catch (Exception)
                {
                }
                return Daldalio.Adaxes.Utils.ObjectNameHelper.GetUserAccountName(sid);
            }
        }

        public void Ping()
        {
        }

        #endregion

        #region Private (Internal) Tools

        /// <summary>
        /// Checks cheapest first, all under the lock: the user SID, then the sync partner SID if
        /// there is one. Only if neither matches are the global and universal groups built, and
        /// this happens outside the lock so the expansion doesn't hold it. Example: a user not
        /// listed directly, but in a listed group, returns true only at the third step.
        /// </summary>
        internal static bool IsAdministrator(AccessToken accessToken)
        {
            EnsureCache();
            IList<Sid> sids;
            lock (cache)
            {
                //Check this trusteeSid
                if (cache.IsInCache(accessToken.UserInfo.UserSid))
                {
                    return true;
                }

                //Check sync partner SID
                if (accessToken.UserInfo.UserSyncPartnerSid != null)
                {
                    if (cache.IsInCache(accessToken.UserInfo.UserSyncPartnerSid))
                    {
                        return true;
                    }
                }
            }

            sids = accessToken.BuildGlobalAndUniversalGroups();

            lock (cache)
            {
                //Use it
                return cache.IsAtLeastOneInCache(sids);
            }
        }

        static readonly object cacheSyncRoot = new object();

        /// <summary>
        /// Double-checked lazy creation. The unlocked null test is the fast path. The locked retest
        /// stops two threads from each building a cache and subscribing the shutdown handler twice.
        /// </summary>
        static void EnsureCache()
        {
            if (cache != null)
            {
                return;
            }
            lock (cacheSyncRoot)
            {
                if (cache == null)
                {
                    cache = new ServiceAdminCache();
                    Daldalio.Adaxes.Initializer.ServiceShuttingDown += new EventHandler(Initializer_ServiceShuttingDownDisposeCache);
                }
            }
        }

        /// <summary>
        /// Disposes under the cache's own lock so no check runs halfway through disposal. Then it
        /// nulls the static field so a later EnsureCache builds a fresh cache.
        /// </summary>
        static void Initializer_ServiceShuttingDownDisposeCache(object sender, EventArgs e)
        {
            lock (cache)
            {
                cache.Dispose();
            }
            cache = null;
        }

        /// <summary>
        /// The dictionary serves as a set: only keys are ever read, and the bool values are always
        /// false.
        /// </summary>
        private sealed class ServiceAdminCache : IDisposable
        {
            public ServiceAdminCache()
            {
                cache = new Dictionary<Sid, bool>();
                // Both binds pass a null client context. The default administrator SID is read
                // once here and never reloaded.
                configurationSetSettingsObject = (IAdmObject)AdmObjectBinder.BindToObject(AdmConfigurationSetSettings.ConfigurationSetSettingsPath, null, false);
                byte[] defaultAdminSid = (byte[])((IADs)AdmObjectBinder.BindToObject(AdmServiceSettings.ServiceSettingsObjectPath, null, false)).Get("adm-ServiceAdministratorSid");
                this.defaultAdminSid = new Sid(defaultAdminSid, 0);

                // The first load runs before the timer starts, so the first caller already sees a
                // filled cache.
                UpdateCache();

                timer = new System.Timers.Timer(period.TotalMilliseconds);
                timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
                // With AutoReset off, each tick fires once. Timer_Elapsed re-arms it in finally,
                // so refreshes don't overlap and a failed refresh doesn't stop the schedule.
                timer.AutoReset = false;
                timer.Enabled = true;
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            public Sid DefaultAdminSid
            {
                get
                {
                    Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ServiceAdminCache));
                    return defaultAdminSid;
                }
            }

            public bool IsInCache(Sid objectSid)
            {
                Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ServiceAdminCache));
                return cache.ContainsKey(objectSid);
            }

            public bool IsAtLeastOneInCache(ICollection<Sid> sids)
            {
                Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ServiceAdminCache));
                foreach (Sid sid in sids)
                {
                    if (cache.ContainsKey(sid))
                    {
                        return true;
                    }
                }
                return false;
            }

            public ICollection<Sid> GetAdministratorSids()
            {
                Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ServiceAdminCache));
                List<Sid> sidList = new List<Sid>(cache.Keys);
                return sidList.AsReadOnly();
            }

            /// <summary>
            /// Fetches only uSNChanged first. If it equals the stored revision, nothing changed and
            /// the full attribute read is skipped. Otherwise the set is rebuilt: the default
            /// administrator first, then each stored SID.
            /// </summary>
            public void UpdateCache()
            {
                Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ServiceAdminCache));
                // Check revision without fully updating the cache
                ((IADs)configurationSetSettingsObject).GetInfoEx(
                    new object[] {"uSNChanged"},
                    0);
                IADsLargeInteger usnChanged = (IADsLargeInteger)((IADs)configurationSetSettingsObject).Get("uSNChanged");

                //Compare revisions
                if (AdsLargeIntegerComparer.Instance.Equals(usnChanged, this.lastUsnChangeNumber))
                {
                    //No changes since last cache update
                    return;
                }

                // Update the cache
                cache.Clear();
                cache.Add(defaultAdminSid, false);
                try
                {
                    ((IADs)configurationSetSettingsObject).GetInfoEx(
                        new object[] {"adm-ConfigurationSetAdministratorsSid"}, 
                        0);

                    object[] staffSids = (object[])((IADs)configurationSetSettingsObject).GetEx("adm-ConfigurationSetAdministratorsSid");
                    foreach (object staffSid in staffSids)
                    {
                        Sid sid = new Sid((byte[])staffSid, 0);
                        // Uses the indexer rather than Add. A stored SID that repeats, or equals
                        // the default administrator, therefore overwrites the entry instead of
                        // throwing.
                        cache[sid] = false;
                    }
                }
                catch (COMException e)
                {
                    //Check is attribute value is not set
                    if (e.ErrorCode != AdsPropertyNotFound)
                    {
                        // Any COM error other than a missing attribute (0x8000500D) propagates
                        // before the revision is stored. The next call therefore repeats the full
                        // reload. A missing attribute leaves only the default administrator in the
                        // set.
                        throw;
                    }
                    //Just ignore if no administrators set
                }
                //Store revision
                lastUsnChangeNumber = usnChanged;
            }

            /// <summary>
            /// Disposing stops and closes the timer and drops the dictionary. After that, every
            /// public member throws an object-disposed error because of the disposed flag.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!disposed)
                {
                    if (disposing)
                    {
                        timer.Enabled = false;
                        timer.Close();
                        timer = null;

                        cache = null;
                    }
                    disposed = true;
                }
            }
            [DebuggerStepThrough]
            private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                try
                {
                    // Locks the cache instance itself, the same object callers lock through the
                    // static field. Timer refreshes are therefore serialized with reads and
                    // explicit updates.
                    lock (this)
                    {
                        UpdateCache();
                    }
                }
                catch (Exception exc)
                {
                    Logger.Log(Daldalio.Adaxes.Utils.SystemLog.LogMessagesService.ErrorFaildUpdateServiceAdminCache, new Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions { Exception = exc });
                }
                finally
                {
                    timer.Enabled = true;
                }
            }

            /// <summary>
            /// The refresh interval is one minute. Each tick still reloads only if uSNChanged has
            /// moved.
            /// </summary>
            static readonly TimeSpan period = new TimeSpan(0, 1, 0); //cache auto-update interval

            private const int AdsPropertyNotFound = unchecked((int)0x8000500D);

            private bool disposed;

            Dictionary<Sid, bool> cache;
            private IADsLargeInteger lastUsnChangeNumber;
            private System.Timers.Timer timer;

            readonly IAdmObject configurationSetSettingsObject;
            readonly Sid defaultAdminSid;
        }
        #endregion

        private const int ErrorDsUnwillingToPerform = 8245;

        private IConfigurationSetAdminManager configurationSetSettings;
        /// <summary>
        /// One instance is shared by every manager and by the static IsAdministrator. EnsureCache
        /// sets it, and the shutdown handler clears it.
        /// </summary>
        private static ServiceAdminCache cache;
    }


}
