/*
 * Lists the three kinds of request that can create an auth session, with explicit numeric values.
 */
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
	public enum CreateAuthSessionRequestType
	{
		PreCheck = 0,
		PrototypeTicket = 1,
		Username = 2
	}
}
