using MediatR;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    /// <summary>
    /// Requests the password requirements that determine the way a new password is constructed when changing an existing password.
    /// </summary>
    public class GetChangePasswordRequirementsRequest : DirectoryObjectRequestBase, IRequest<PasswordRequirementDto[]>
    {
    }
}
