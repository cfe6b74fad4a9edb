using MediatR;
using Daldalio.Adaxes.Web.Core.Directory.Api;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;

namespace Daldalio.Adaxes.Web.App.Directory.Api.AuthApps
{
    /// <summary>
    /// Request to get parameters required to activate Authenticator App (TOTP) for Active Directory user.
    /// </summary>
    public class GetActivateAuthAppsParametersRequest : DirectoryObjectRequestBase, IRequest<AuthAppActivationParamsDto>
    {
    }
}
