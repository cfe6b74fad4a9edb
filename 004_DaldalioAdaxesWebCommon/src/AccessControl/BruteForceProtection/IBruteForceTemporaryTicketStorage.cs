using System;

namespace Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection {
    /// <summary>
    /// Defines the methods to manage the storage of brute force protection tickets
    /// </summary>
    public interface IBruteForceTemporaryTicketStorage
    {
        /// <summary>
        /// Determines whether the storage contains specified ticket
        /// </summary>
        /// <param name="ticket">The ticket to determine the existence</param>
        bool ContainsTicket(string ticket);

        /// <summary>
        /// Generates the ticket with specified <paramref name="lifeTime"/> and keeps it alive by <paramref name="lifeTime"/>
        /// </summary>
        /// <param name="lifeTime">The keep alive timespan of the temporary ticket</param>
        /// <returns>The generated temporary ticket</returns>
        string GenerateAndHoldTicket(TimeSpan lifeTime);
    }
}
