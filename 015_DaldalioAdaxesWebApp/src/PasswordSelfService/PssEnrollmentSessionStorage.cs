/*
 * Holds enrollment sessions in a single shared instance built on TempItemContainer, keyed by the
 * string form of a UserSpecificItemId, and passes a one-minute CleanupPeriod to the base. Get
 * turns a missing key into PssEnrollmentSessionNotFoundException. CheckNewItem, given a new
 * session and the current ones, removes the same user's session with the earliest expiry.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    [ServiceRegistration(typeof(IPssEnrollmentSessionStorage), ServiceRegistrationScope.SingleInstance)]
    public class PssEnrollmentSessionStorage : TempItemContainer<PssEnrollmentSession>, IPssEnrollmentSessionStorage
    {
        internal static readonly TimeSpan CleanupPeriod = TimeSpan.FromMinutes(1);
        private const int additionalCheckCountLimit = 10000;

        public PssEnrollmentSessionStorage(ITimerFactory timerFactory)
            : base(timerFactory, CleanupPeriod)
        {
        }

        /// <summary>
        /// Hides the base Get so callers pass a UserSpecificItemId; a miss throws instead of being
        /// reported through a bool.
        /// </summary>
        public new PssEnrollmentSession Get(UserSpecificItemId id)
        {
            if (!TryGet(id.ToString(), out PssEnrollmentSession session))
            {
                throw new PssEnrollmentSessionNotFoundException(
                    Strings.ErrorEnrollmentSessionNotFound);
            }

            return session;
        }

        /// <summary>
        /// Uses the same string form of the id as Get, so keys built for adding, reading and
        /// removing match.
        /// </summary>
        public new void Remove(UserSpecificItemId id)
        {
            base.Remove(id.ToString());
        }


        protected override int AdditionalCheckCountLimit => additionalCheckCountLimit;

        protected override void CheckNewItem(
            PssEnrollmentSession newItemHolder,
            ICollection<PssEnrollmentSession> currentItems)
        {
            if (newItemHolder == null)
            {
                throw new ArgumentNullException(nameof(newItemHolder));
            }
            if (currentItems == null)
            {
                throw new ArgumentNullException(nameof(currentItems));
            }

            // Example: the user has sessions expiring at minutes 5 and 2, so the minute-2 session
            // is removed. At most one session is evicted per call, other users' sessions are
            // untouched, and on a tie the first one found is kept as the candidate.
            PssEnrollmentSession itemWithMinExpiresAtUtc = null;
            foreach (PssEnrollmentSession value in currentItems)
            {
                if (value.Id.UserSid.Equals(newItemHolder.Id.UserSid))
                {
                    if (itemWithMinExpiresAtUtc == null
                        || itemWithMinExpiresAtUtc.ExpiresAtUtc > value.ExpiresAtUtc)
                    {
                        itemWithMinExpiresAtUtc = value;
                    }
                }
            }
            if (itemWithMinExpiresAtUtc != null)
            {
                // Calls the UserSpecificItemId overload above, after the loop, so currentItems is
                // not changed while being enumerated.
                Remove(itemWithMinExpiresAtUtc.Id);
            }
        }

        #region IPssEnrollmentSessionStorage explicit interface impl

        /// <summary>
        /// An explicit implementation, so Add through the interface goes straight to the base Add.
        /// </summary>
        void IPssEnrollmentSessionStorage.Add(PssEnrollmentSession session)
        {
            base.Add(session);
        }
        #endregion
    }
}
