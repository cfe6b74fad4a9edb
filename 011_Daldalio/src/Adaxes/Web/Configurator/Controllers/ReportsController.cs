/*
 * Gives authenticated callers the report tree and the configuration of one report, both produced
 * by mediator handlers.
 */
using System;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Reports.Api.Reports;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [Route("api/reports")]
    [Authorize]
    [ApiController]
    public class ReportsController : MediatorApiController
    {
        [HttpGet("tree")]
        public Task<ReportItemsGroup<ReportInfoDto>> GetReportsTree()
        {
            return Mediator.Send(new GetEmptyRequest<ReportItemsGroup<ReportInfoDto>>());
        }
        
        
        /// <summary>
        /// The :guid constraint means a non-GUID segment does not match this route at all, and a
        /// missing resolveValueRefs value binds as false. For a request with a valid GUID and
        /// resolveValueRefs=true, the request is built with that id, true, and a constant false
        /// third argument.
        /// </summary>
        [HttpGet("{id:guid}/configuration")]
        public Task<ReportConfigurationDto> GetReportConfiguration([FromRoute] Guid id, [FromQuery] bool resolveValueRefs)
        {
            return Mediator.Send(new GetReportConfigRequest(id, resolveValueRefs, false));
        }
    }
}
