/*
 * Temporary ticket standing for a failed sign-in. It keeps the exception raised while the response
 * was processed and throws it when the ticket is redeemed, ignoring the context.
 */
using System;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
    public class ErrorTempAuthTicket : TempAuthTicket
    {
        public ErrorTempAuthTicket(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }

            this.exception = exception;
        }

        public override AuthTicketInfo CreateAuthSession(TempAuthTicketContext context)
        {
            throw this.exception;
        }

        private readonly Exception exception;
    }
}
