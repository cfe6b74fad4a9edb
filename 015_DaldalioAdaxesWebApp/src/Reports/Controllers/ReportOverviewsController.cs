/*
 * Authorized read-only API limited to the web interface configuration type: a GET with a Guid
 * route id sends the bound request to the mediator, which returns the overview configuration.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Reports.Api.ReportOverviews;
using Daldalio.Adaxes.Web.Core.Reports.Dto;

namespace Daldalio.Adaxes.Web.App.Reports.Controllers
{
	[Authorize]
	[ApiController]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
	[Route("api/reportOverviews")]
	public class ReportOverviewsController : MediatorApiController
	{
		[HttpGet("{id:guid}")]
		public Task<ReportOverviewConfiguration> GetOverviewConfiguration(GetReportOverviewRequest request)
		{
			return Mediator.Send(request);
		}
	}
}
