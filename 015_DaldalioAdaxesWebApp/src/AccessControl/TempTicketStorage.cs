/*
 * Holds temporary auth tickets in a self-cleaning container that generates random keys, with the
 * key length set to 32. Each ticket is added with a five-minute lifetime. Cleanup runs every three
 * minutes unless another interval is passed in.
 */
using System;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
    public class TempTicketStorage : RandomKeySelfCleaningContainer<TempAuthTicket>, ITempTicketStorage
    {
        public TempTicketStorage(ITimerFactory timerFactory, ILogger logger)
            : this(timerFactory, logger, defaultCleanupInterval)
        {
        }

        public TempTicketStorage(ITimerFactory timerFactory, ILogger logger, TimeSpan cleanupInterval)
            : base(timerFactory, cleanupInterval, tempTicketIdLength, logger)
        {
        }

        public string Add(TempAuthTicket ticket)
        {
            if (ticket == null)
            {
                throw new ArgumentNullException(nameof(ticket));
            }

            return base.Add(ticket, ticketLifetime);
        }

        public TempAuthTicket GetAndRemove(string ticketId)
        {
            // A null or empty id throws. An unknown id returns null. A found ticket is removed
            // before it is returned, so an id can be redeemed at most once.
            ExceptionHelper.ThrowIfNullOrEmpty(ticketId, nameof(ticketId));

            if (!TryGetValue(ticketId, out var ticket))
            {
                return null;
            }

            Remove(ticketId);
            return ticket;
        }

        private const int tempTicketIdLength = 32;

        private static readonly TimeSpan ticketLifetime =
            TimeSpan.FromMinutes(5);

        private static readonly TimeSpan defaultCleanupInterval =
            TimeSpan.FromMinutes(3);
    }
}
