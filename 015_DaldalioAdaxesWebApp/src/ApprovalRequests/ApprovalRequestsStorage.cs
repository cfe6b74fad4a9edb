/*
 * Keeps an integer count per string key in a self-cleaning container, each entry living for the
 * cleanup interval given at construction. Entries leave either when the container expires them or
 * when a user signs out, because the sign-out handler removes the entry whose key is that user's
 * SID as a string.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.ApprovalRequests
{
    public class ApprovalRequestsStorage : SelfCleaningContainer<int>, IApprovalRequestsStorage
    {
        public ApprovalRequestsStorage(
            ITimerFactory timerFactory, 
            TimeSpan cleanupInterval, 
            ILogger logger,
            IAuthEvents authEvents)
            : 
            base(timerFactory, cleanupInterval, logger)
        {
            if (authEvents == null)
            {
                throw new ArgumentNullException(nameof(authEvents));
            }
            this.cleanupInterval = cleanupInterval;
            authEvents.OnSignOut += this.OnSignOut;
        }

        public void AddOrUpdate(string key, int count)
        {
            // Remove-then-add runs under SyncRoot so no other thread acts between the lookup and
            // the add, and the re-added entry gets a fresh cleanupInterval instead of its old
            // expiry.
            lock (this.SyncRoot)
            {
                int _;
                if (this.TryGetValue(key, out _))
                {
                    this.Remove(key);
                }
                this.Add(key, count, this.cleanupInterval);
            }
        }

        private void OnSignOut(object eventObject, AuthSignOutEventArgs args)
        {
            this.Remove(args.Sid.ToString());
        }

        /// <summary>
        /// Explicit interface member that forwards to the base container's lookup.
        /// </summary>
        bool IApprovalRequestsStorage.TryGetValue(string key, out int count)
        {
            return this.TryGetValue(key, out count);
        }
        private readonly TimeSpan cleanupInterval;
    }
}
