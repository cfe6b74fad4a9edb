/*
 * Caches the current user's count of pending approval requests in the ASP.NET session for 45
 * seconds. CountPendingRequests returns the stored count while it is fresh and otherwise reloads
 * it through the user's directory object. ClearChache removes both session entries, which forces a
 * reload on the next read. A session must exist on HttpContext.Current.
 */
namespace Daldalio.Adaxes.Web.UI.Utils
{
    using System;
    using System.Web;
    using ComponentArt.Web.UI;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
    using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

    /// <summary>
    /// Cache of count of requests, that curerent user have to approve as approver.
    /// </summary>
    internal static class ApprovalRequestsCache
    {
        private const string keyCountPendingRequests = "ApprovalRequestsCache.CountPendingRequests";
        private const string keyLastTimeReloaded = "ApprovalRequestsCache.LastTimeReloaded";
        /// <summary>
        /// For example, a count loaded at time T is returned until T plus 45 seconds; the first
        /// read after that reloads it.
        /// </summary>
        private static readonly TimeSpan expirationPeriod = new TimeSpan
            (
                0,  // hours
                0,  // minutes
                45  // seconds
            );



        /// <summary>
        /// Gets a value indicating count of pending requests, curerent user have to approve as approver.
        /// </summary>
        /// <value>Count of pending requests.</value>
        public static int CountPendingRequests
        {
            get
            {
                // lastTimeReloadedObject holds the count stored under keyCountPendingRequests, and
                // lastTimeReloaded holds the load time.
                object lastTimeReloadedObject = HttpContext.Current.Session[keyCountPendingRequests];
                object lastTimeReloaded = HttpContext.Current.Session[keyLastTimeReloaded];

                if (lastTimeReloadedObject == null || lastTimeReloaded == null)
                {
                    return LoadCountPendingRequest();
                }
                // Compared against local DateTime.Now; once the stored time plus 45 seconds is no
                // longer later than now, the count is reloaded.
                if ( ((DateTime) lastTimeReloaded).Add(expirationPeriod) > DateTime.Now )
                {
                    return (int) lastTimeReloadedObject;
                }

                return LoadCountPendingRequest();
            }
        }
        /// <summary>
        /// Clear cache.
        /// </summary>
        public static void ClearChache()
        {
            HttpContext.Current.Session.Remove(keyLastTimeReloaded);
            HttpContext.Current.Session.Remove(keyCountPendingRequests);
        }


        private static int LoadCountPendingRequest()
        {
            ExecutionContext context = ExecutionContext.Create(HttpContext.Current);

            IAdmUser user = (IAdmUser) context.CurrentUser.AdmObject;
            // Without a user object the method returns 0 and stores nothing, so every read in that
            // state calls this method again.
            if (user == null)
                return 0;

            Array requests =
                (Array) user.GetApprovals(ADM_APPROVALSTATE_ENUM.ADM_APPROVALSTATE_PENDING);

            // Time and count are stored together, and only after GetApprovals succeeds.
            HttpContext.Current.Session[keyLastTimeReloaded] = DateTime.Now;
            HttpContext.Current.Session[keyCountPendingRequests] = requests.Length;

            return requests.Length;
        }
    }
}
