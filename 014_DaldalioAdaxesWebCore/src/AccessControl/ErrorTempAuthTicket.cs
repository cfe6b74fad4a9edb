using System;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    // This temp ticket will throw an exception during the creation of a new auth session.
    public class ErrorTempAuthTicket : TempAuthTicket
    {
        private readonly Exception exception;

        public ErrorTempAuthTicket(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException(nameof(exception));
            }
            this.exception = exception;
        }

        /// <summary>
        /// Rethrows the same stored exception each time a session is opened, so every call fails in
        /// the same way.
        /// </summary>
        public override AuthTicketInfo CreateAuthSession(TempAuthTicketContext context)
        {
            throw exception;
        }
    }
}
