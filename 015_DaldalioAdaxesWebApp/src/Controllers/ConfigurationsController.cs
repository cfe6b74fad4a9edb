using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.App.Configuration.Api;
using Daldalio.Adaxes.Web.App.Configuration.Dto;
using HomePageSettingsDto = Daldalio.Adaxes.Web.App.Configuration.Dto.HomePageSettingsDto;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Controllers;

namespace Daldalio.Adaxes.Web.App.Controllers;

/// <summary>
/// Every route below is relative to api/configurations.
/// </summary>
[Route("api/configurations")]
[ApiController]
public class ConfigurationsController : MediatorApiController
{
    [HttpGet]
    public Task<IList<WebuiConfigDto>> GetConfigurations()
    {
        // Each closed GetEmptyRequest<T> is its own request type, so the result type alone decides
        // which handler answers.
        return Mediator.Send(new GetEmptyRequest<IList<WebuiConfigDto>>());
    }

    [HttpGet("current/formsViews")]
    [Authorize]
    [ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
    public Task<FormsAndViewsSettingsDto> GetCurrentFormsViews()
    {
        return Mediator.Send(new GetEmptyRequest<FormsAndViewsSettingsDto>());
    }

    [HttpGet("current/operations")]
    [Authorize]
    [ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
    public Task<OperationsSettingsDto> GetCurrentOperations()
    {
        return Mediator.Send(new GetEmptyRequest<OperationsSettingsDto>());
    }

    [HttpGet("current/search")]
    [Authorize]
    [ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
    public Task<SearchSettingsDto> GetCurrentSearch()
    {
        return Mediator.Send(new GetEmptyRequest<SearchSettingsDto>());
    }

    [HttpGet("current/actions")]
    [Authorize]
    [ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
    public Task<ActionsSettingsDto> GetCurrentActions()
    {
        return Mediator.Send(new GetEmptyRequest<ActionsSettingsDto>());
    }

    [HttpGet("current/homePage")]
    [Authorize]
    [ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
    public Task<HomePageSettingsDto> GetCurrentHomePage()
    {
        // HomePageSettingsDto resolves through the using alias to the Configuration.Dto type, not
        // to any same-named type in the other imported namespaces.
        return Mediator.Send(new GetEmptyRequest<HomePageSettingsDto>());
    }

    [HttpGet("current/mouseoverPopup")]
    [Authorize]
    [ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
    public Task<MouseoverPopupSettingsDto> GetCurrentMouseoverPopup()
    {
        return Mediator.Send(new GetEmptyRequest<MouseoverPopupSettingsDto>());
    }

    /// <summary>
    /// The configuration name in the route selects whose logo is returned, and the handler builds
    /// the FileResult that is sent as the response.
    /// </summary>
    [HttpGet("{configurationName}/logo")]
    public Task<FileResult> GetLogo(GetLogoRequest request) => Mediator.Send(request);

    [HttpGet("{configurationName}/favicon")]
    public Task<FileResult> GetFavicon(GetFaviconRequest request) => Mediator.Send(request);
}
