/*
 * Stores temporary auth tickets under generated ids for a single retrieval.
 */
namespace Daldalio.Adaxes.Web.App.AccessControl
{
    public interface ITempTicketStorage
    {
        string Add(TempAuthTicket ticket);
        TempAuthTicket GetAndRemove(string ticketId);
    }
}
