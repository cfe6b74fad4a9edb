using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    /// <summary>
    /// Requests a generation of a random password which meets the password policy for reset password.
    /// </summary>
    public class GenerateForResetPasswordRequest : DirectoryObjectsRequestBase, IRequest<string>
    {
    }
}
