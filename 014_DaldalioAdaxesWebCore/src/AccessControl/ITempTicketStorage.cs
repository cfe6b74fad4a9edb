/*
 * Stores temporary auth tickets under a returned ID; GetAndRemove reads a ticket back by that ID.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface ITempTicketStorage
	{
		string Add(TempAuthTicket ticket);
		TempAuthTicket GetAndRemove(string ticketId);
	}
}
