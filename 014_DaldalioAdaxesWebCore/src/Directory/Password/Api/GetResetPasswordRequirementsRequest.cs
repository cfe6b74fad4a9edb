using MediatR;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    /// <summary>
    /// Request the password requirements that determine the way a new password is constructed for the reset password operation.
    /// </summary>
    public class GetResetPasswordRequirementsRequest : DirectoryObjectsRequestBase, IRequest<PasswordRequirementDto[]>
    {
    }
}
