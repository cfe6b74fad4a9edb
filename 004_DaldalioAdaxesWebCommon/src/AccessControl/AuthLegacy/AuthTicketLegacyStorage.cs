/*
 * Keeps legacy ticket holders in a self-cleaning container, each entry with its own lifetime and
 * keyed by the holder's own Id. Renewing a ticket touches two clocks: the container entry's and
 * the holder's own expiry, which is copied into the tickets built from it. The explicit interface
 * members simply forward lookup and key generation to the base container.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Common.Utils;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    public class AuthTicketLegacyStorage : RandomKeySelfCleaningContainer<AuthTicketLegacyHolder>, IAuthTicketLegacyStorage
    {
        public AuthTicketLegacyStorage(ITimerFactory timerFactory, TimeSpan cleanupInterval, int keyLength, ILogger logger)
            : base(timerFactory, cleanupInterval, keyLength, logger)
        {
        }

        #region IAuthTicketStorage Members

        public void AddTicket(AuthTicketLegacyHolder item, TimeSpan lifeTime)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // The key is the holder's Id rather than a newly generated one, so the id chosen when
            // the holder was built is the one later lookups use.
            base.Add(item.Id, item, lifeTime);
        }

        public void RenewTicket(string id)
        {
            lock (SyncRoot)
            {
                AuthTicketLegacyHolder authTicket;
                // The container renewal and the lookup run together under SyncRoot, and the
                // holder's expiry moves only if the container reported that the entry was renewed.
                if (base.Renew(id) && base.TryGetValue(id, out authTicket))
                    authTicket.Renew(); // renew by timeout in IAuthenticationTicket
            }
        }

        #endregion

        #region IAuthTicketLegacyStorage Members


        bool IAuthTicketLegacyStorage.TryGetValue(string id, out AuthTicketLegacyHolder authTicket)
        {
            return base.TryGetValue(id, out authTicket);
        }

        string IAuthTicketLegacyStorage.GenerateKey()
        {
            return base.GenerateKey();
        }

        #endregion
    }
}
