/*
 * Requests the session's new-password requirements as a PasswordRequirementDto array.
 */
using Daldalio.Adaxes.Models.Directory.Password;
namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;

public class AuthSessionGetNewPasswordRequirementsRequest : AuthSessionRequestBase<PasswordRequirementDto[]>
{
}
