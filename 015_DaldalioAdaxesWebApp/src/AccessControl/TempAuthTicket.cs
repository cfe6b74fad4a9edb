/*
 * Base for temporary tickets that a redeeming client turns into an auth session.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
    public abstract class TempAuthTicket
    {
        public abstract AuthTicketInfo CreateAuthSession(TempAuthTicketContext context);
    }
}
