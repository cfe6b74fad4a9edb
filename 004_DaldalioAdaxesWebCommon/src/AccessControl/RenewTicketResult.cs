/*
 * Holds one DateTime, set once in the constructor and read back unchanged through NextRenewTime;
 * it cannot change afterwards.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    public class RenewTicketResult
    {
        private readonly DateTime nextRenewTime;

        public RenewTicketResult(DateTime nextRenewTime)
        {
            this.nextRenewTime = nextRenewTime;
        }

        public DateTime NextRenewTime
        {
            get
            {
                return nextRenewTime;
            }
        }
    }
}
