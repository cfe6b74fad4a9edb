/*
 * Exposes authenticator-app activation for directory objects: listing activations, fetching
 * activation parameters, pre-checking a code and activating. Each action null-checks its bound
 * request, hands it to the mediator and returns the handler's result unchanged.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Directory.Api.AuthApps;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Controllers;

/// <summary>
/// Authorization and the WebInterface configuration filter sit on the class, so they apply to all
/// four actions.
/// </summary>
[Authorize]
[Route("api/directoryObjects/authApps")]
[ApiController]
[ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
public class DirectoryObjectsAuthAppsController : MediatorApiController
{
    [HttpGet("activations")]
    public Task<AuthAppActivationDto[]> GetAppsActivations([FromQuery] GetAuthAppsActivationsRequest request)
    {
        // A null request throws here, before the mediator sees it, and each action repeats this
        // check.
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        return Mediator.Send(request);
    }

    [HttpGet("activateParams")]
    public Task<AuthAppActivationParamsDto> GetActivationParams([FromQuery] GetActivateAuthAppsParametersRequest request)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        return Mediator.Send(request);
    }

    /// <summary>
    /// The two POST actions take their request from the body, which [ApiController] infers for
    /// complex parameters, while the GET actions read theirs from the query string.
    /// </summary>
    [HttpPost("preCheckActivationCode")]
    public Task<bool> PreCheckActivationCode(PreCheckAuthAppActivationCodeRequest request)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        return Mediator.Send(request);
    }

    [HttpPost("activate")]
    public Task<OperationResult> Activate(ActivateAuthApplicationRequest request)
    {
        ExceptionHelper.ThrowIfNull(request, nameof(request));

        return Mediator.Send(request);
    }
}
