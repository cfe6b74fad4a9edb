/*
 * Provides three probes: a constant reply showing the web server answers, a service health report
 * and a licensing report. The last two are produced by MediatR handlers. The controller carries no
 * [Authorize] attribute of its own.
 */
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Api;
using Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Dto;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [Route("api/healthCheck")]
    [ApiController]
    public class HealthCheckController : MediatorApiController
    {
        /// <summary>
        /// Returns a fixed string without touching the mediator, so a reply only shows that the
        /// request pipeline runs.
        /// </summary>
        [HttpGet("webServer")]
        [SkipInitAdaxesService]
        [SkipInitActiveConfiguration]
        public string CheckWebServer() => "Ok";
        

        [HttpGet("adaxesService")]
        [SkipInitAdaxesService]
        [SkipInitActiveConfiguration]
        public Task<AdaxesServiceHealthInfoDto> CheckAdaxesService() =>
            Mediator.Send(new GetAdaxesServiceHealthInfoRequest());


        /// <summary>
        /// Unlike the two probes above, this one omits the SkipInitAdaxesService marker and keeps
        /// only SkipInitActiveConfiguration.
        /// </summary>
        [HttpGet("licensing")]
        [SkipInitActiveConfiguration]
        public Task<AdaxesServiceLicensingInfoDto> CheckLicensing() => 
            Mediator.Send(new GetAdaxesServiceLicensingInfoRequest());
    }
}
