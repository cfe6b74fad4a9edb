/*
 * Returns the report overview tree to authenticated callers from a single mediator request.
 */
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Controllers;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [Route("api/reportOverviews")]
    [Authorize]
    [ApiController]
    public class ReportOverviewsController : MediatorApiController
    {
        
        [HttpGet("tree")]
        public Task<ReportItemsGroup<ReportOverviewInfo>> GetOverviews()
        {
            // The request carries no data. Its type argument makes it a different request type
            // from the reports-tree request, so MediatR routes it to a different handler.
            return Mediator.Send(new GetEmptyRequest<ReportItemsGroup<ReportOverviewInfo>>());
        }
    }
}
