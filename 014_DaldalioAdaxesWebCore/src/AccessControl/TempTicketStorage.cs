/*
 * Holds temporary auth tickets in one shared container registered as a single instance. It gives
 * the base container a key length of 32 and a cleanup interval of three minutes unless another
 * interval is supplied. Add stores a ticket for five minutes and returns its key, and GetAndRemove
 * hands that ticket out once.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

using System;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    [ServiceRegistration(typeof(ITempTicketStorage), ServiceRegistrationScope.SingleInstance)]
    public class TempTicketStorage : RandomKeySelfCleaningContainer<TempAuthTicket>, ITempTicketStorage
    {
        const int keyLength = 32;

        private static readonly TimeSpan ticketLifetime = TimeSpan.FromMinutes(5);

        private static readonly TimeSpan defaultCleanupInterval = TimeSpan.FromMinutes(3);

        public TempTicketStorage(
            ITimerFactory timerFactory,
            ILogger logger)
            : this(timerFactory, logger, defaultCleanupInterval)
        {
        }

        public TempTicketStorage(
            ITimerFactory timerFactory,
            ILogger logger,
            TimeSpan cleanupInterval)
            : base(timerFactory, cleanupInterval, keyLength, logger)

        {
        }

        public string Add(TempAuthTicket ticket)
        {
            if (ticket == null)
            {
                throw new ArgumentNullException(nameof(ticket));
            }
            // Every ticket gets the same five-minute lifetime, and callers cannot choose another.
            return Add(ticket, ticketLifetime);
        }

        public TempAuthTicket GetAndRemove(string ticketId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ticketId, nameof(ticketId));

            // An unknown key returns null instead of throwing. A found ticket is removed before it
            // is returned, so a second call with the same key gets null.
            if (TryGetValue(ticketId, out var ticket) == false)
            {
                return null;
            }
            Remove(ticketId);
            return ticket;
        }
    }
}
