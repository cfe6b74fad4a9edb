/*
 * Requests the OperationResult of the session's password change, no body.
 */
using Daldalio.Adaxes.Web.Core.OperationExecution;
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;

public class AuthSessionGetChangePasswordResultRequest : AuthSessionRequestBase<OperationResult>
{
}
