/*
 * Lists the authentication modes: none, current user or custom.
 */
namespace Daldalio.Adaxes.SpmlWebService.Models
{
	public enum AuthType
	{
		None = 0,
		CurrentUser = 1,
		Custom = 2
	}
}
