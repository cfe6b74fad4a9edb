using System;
using System.Collections.Generic;
using System.Timers;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Timer = System.Timers.Timer;

namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Implements a cache for the <see cref="AccessToken"/> objects. 
    /// </summary>
    internal class AccessTokenFactory
    {
        /// <summary>
        /// Created lazily on first access to Instance; the constructor also hooks static events, so
        /// the single instance lives as long as the process.
        /// </summary>
        private static AccessTokenFactory instance;
        private static readonly object instanceSyncRoot = new object();
        
        // Interval in milliseconds to check whether the weak references have expired.
        private const double updateTimerInterval = 180000; // three minutes

        /// <summary>
        /// Weak references let tokens nobody else holds be collected; every read or write of this
        /// dictionary takes a lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<Sid, WeakReference> map;
        private readonly Timer updateTimer;

        /// <summary>
        /// Called by <see cref="Instance"/> the first time it is accessed.
        /// </summary>
        private AccessTokenFactory()
        {
            this.map = new Dictionary<Sid, WeakReference>();
            
            // AutoReset is off so a scan never overlaps the next one; UpdateMap re-enables the
            // timer when it finishes.
            this.updateTimer = new Timer(updateTimerInterval);
            this.updateTimer.Elapsed += this.UpdateMap;
            this.updateTimer.AutoReset = false;
            this.updateTimer.Enabled = true;

            ManagedDomainServices.StatusChanged +=
                this.ManagedDomain_StatusChanged;

            Daldalio.Adaxes.Initializer.ServiceShuttingDown +=
                this.Initializer_ServiceShuttingDown;
        }

        /// <summary>
        /// Returns the single instance of <see cref="AccessTokenFactory"/>.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="AccessTokenFactory"/>.
        /// </returns>
        public static AccessTokenFactory Instance
        {
            get
            {
            	// Double-checked locking: the outer test skips the lock once the instance exists,
            	// and the inner test stops two threads that both saw null from building two
            	// factories.
            	if (instance == null)
            	{
            		lock (instanceSyncRoot)
            		{
            			if (instance == null)
            				instance = new AccessTokenFactory();
            		}
            	}

                return instance;
            }
        }

        /// <summary>
        /// Returns an instance of an <see cref="AccessToken"/> object associated
        /// with a specified user account.
        /// </summary>
        /// <param name="userSid">A SID to identify the user account.</param>
        /// <returns>
        /// An instance of <see cref="AccessToken"/>.
        /// </returns>
        public AccessToken GetAccessToken(Sid userSid)
        {
            WeakReference existingReference;
            // The lock covers only the lookup; the token is built outside it, so two callers may
            // each create a token for the same SID, and the later write wins.
            lock (this.map)
            {
                if (!this.map.TryGetValue(userSid, out existingReference))
                    existingReference = null;
            }

            if (existingReference != null)
            {
                // A collected target reads as null and is treated like a miss, so a fresh token
                // replaces the dead reference.
                AccessToken existingToken = existingReference.Target as AccessToken;
                if (existingToken != null)
                    return existingToken;
            }

            AccessToken newToken = new AccessToken(userSid);
            WeakReference newReference = new WeakReference(newToken);

            lock (this.map)
            {
                this.map[userSid] = newReference;
            }

            return newToken;
        }

        /// <summary>
        /// Checks whether a cached <see cref="AccessToken"/> object
        /// associated with a specified user account is up-to-date and
        /// removes it if not.
        /// </summary>
        /// <param name="userSid">A SID to identify the user account.</param>
        /// <remarks>
        /// This method does not add an <see cref="AccessToken"/> object to the cache
        /// nor does it retrieve an existing one. Only removes those which are out-of-date.
        /// </remarks>
        public void EnsureIsUpToDate(Sid userSid)
        {
            WeakReference existingReference;
            lock (this.map)
            {
                if (!this.map.TryGetValue(userSid, out existingReference))
                    return;
            }

            // A collected token is left in the map here; the periodic scan removes it.
            var token = existingReference.Target as AccessToken;
            if (token == null)
                return;

            if (!token.IsUpToDate())
            {
                lock (this.map)
                {
                    this.map.Remove(userSid);
                }
            }
        }

        /// <summary>
        /// Removes all cached <see cref="AccessToken"/> objects.
        /// </summary>
        public void ClearCache()
        {
            lock (this.map)
            {
                this.map.Clear();
            }
        }

        /// <summary>
        /// Scans the cache and removes those which are out-of-date.
        /// </summary>
        private void UpdateMap(object sender, ElapsedEventArgs e)
        {
            try
            {
                Dictionary<Sid, WeakReference> oldMap;
                // The scan works on a copy so that IsUpToDate runs without holding the lock;
                // entries replaced meanwhile under the same SID may still be removed by key.
                lock (this.map)
                {
                    oldMap = new Dictionary<Sid, WeakReference>(this.map);
                }

		        List<Sid> toBeRemoved = new List<Sid>();
                foreach (var kvp in oldMap)
        		{
                    AccessToken token = kvp.Value.Target as AccessToken;
        			if (token == null || !token.IsUpToDate())
                        toBeRemoved.Add(kvp.Key);
		        }

                lock (this.map)
                {
                    for (int i = 0; i < toBeRemoved.Count; i++)
        				this.map.Remove(toBeRemoved[i]);
                }
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed so a failing scan cannot end the timer thread;
                // the finally block still re-arms the timer.
                new BackgroundThreadException(
                    AccessControlStrings.ErrorUpdateAccessTokenCache,
                    exception);

                Logger.Log(Adaxes.Utils.SystemLog.LogMessagesService.ErrorUpdateAccessTokenCache,
                    new Adaxes.Utils.SystemLog.LogMessageOptions { Exception = exception },
                    (object)null);
            }
            finally
            {
                // restart the timer
                if (ServiceStatusObservable.GetServiceStatus() !=
                    Adaxes.Interop.Adsi.ADM_SERVICE_STATUS_ENUM.ADM_SERVICE_STATUS_SHUTINGDOWN)
                {
                    // Not re-armed while the service is stopping, so no scan starts after shutdown
                    // has begun.
                    this.updateTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Processes the event of
        /// <see cref="ManagedDomainServices.StatusChanged"/> by invoking
        /// <see cref="ClearCache"/>.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="managedDomainStatusEventArgs">An
        /// <see cref="ManagedDomainStatusEventArgs"/> that contains the event data.</param>
        private void ManagedDomain_StatusChanged(
            object sender,
            ManagedDomainStatusEventArgs managedDomainStatusEventArgs)
        {
            // Cleared only when the domain starts or stops operating, since cached tokens may
            // depend on which domains are managed.
            if (managedDomainStatusEventArgs.NewStatus.IsOperating ||
                managedDomainStatusEventArgs.OldStatus.IsOperating)
            {
                this.ClearCache();
            }
        }

        /// <summary>
        /// Called by <see cref="Initializer.ServiceShuttingDown"/>.
        /// Stops background scans for outdated <see cref="AccessToken"/> objects.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">EventArgs</param>
        private void Initializer_ServiceShuttingDown(object sender, EventArgs e)
        {
            this.updateTimer.Enabled = false;
            // Close releases the timer; a scan already running may still reach the re-arm in
            // UpdateMap.
            this.updateTimer.Close();
        }
    }
}
