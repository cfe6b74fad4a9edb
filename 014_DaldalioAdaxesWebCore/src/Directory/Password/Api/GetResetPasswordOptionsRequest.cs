using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.Password.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.Password.Api
{
    /// <summary>
    /// Requests the options for resetting a password.
    /// </summary>
    public class GetResetPasswordOptionsRequest : DirectoryObjectRequestBase, IRequest<ResetPasswordOptions>
    {
    }
}
