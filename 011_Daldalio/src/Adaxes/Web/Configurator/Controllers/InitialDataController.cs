/*
 * Supplies initial client data: core data, plus locale data with a fallback variant. Core and
 * fallback responses come straight from the mediator. The locale action instead unwraps a cached
 * value and writes its headers onto the response first.
 */
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Configurator.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Localization.Api;
using Daldalio.Adaxes.Web.Core.Localization.Dto;


namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [Route("api/initialData")]
    [ApiController]
    public class InitialDataController : MediatorApiController
    {
        [HttpGet("core")]
        public Task<InitialDataDto> Get() => Mediator.Send(new GetInitialDataCoreRequest<InitialDataDto>());


        [HttpGet("locale")]
        public async Task<ClientLocaleInfoDto> GetLocale(GetInitialDataLocaleRequest request)
        {
            CachedValueDto<ClientLocaleInfoDto> result = await Mediator.Send(request);
            // This must happen before the action returns, because ASP.NET Core writes the returned
            // Value into the body afterwards and headers cannot change once the body has started.
            result.WriteHeaders(Response);

            return result.Value;
        }
        
        
        [HttpGet("locale/fallback")]
        [SkipInitAdaxesService]
        [SkipInitActiveConfiguration]
        public Task<ClientLocaleInfoDto> GetLocaleFallback(GetInitialDataLocaleFallbackRequest request) => 
            Mediator.Send(request);
    }
}
