/*
 * Reset-session request with no fields beyond its base, answered with a bool.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class PssResetSessionSendSmsEmailCodeRequest: PssResetSessionRequestBase<bool>
	{
	}
}
