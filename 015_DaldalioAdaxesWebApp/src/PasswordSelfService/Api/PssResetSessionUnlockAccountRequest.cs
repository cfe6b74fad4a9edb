/*
 * Reset-session request with no fields beyond its base, answered with an OperationResult.
 */
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
	public class PssResetSessionUnlockAccountRequest: PssResetSessionRequestBase<OperationResult>
	{
	}
}
