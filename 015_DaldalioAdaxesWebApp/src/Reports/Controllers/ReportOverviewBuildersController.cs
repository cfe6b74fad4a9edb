/*
 * Authorized API for report overview builders, limited to the web interface configuration type,
 * with every action forwarding its bound request to the mediator. POST returns the builder's Guid,
 * which the GET, HEAD and DELETE actions take in the route to read chart data, renew or remove the
 * builder.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Reports.Api.ReportOverviewBuilders;

namespace Daldalio.Adaxes.Web.App.Reports.Controllers
{
	[Authorize]
	[ApiController]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
	[Route("api/reportOverviewBuilders")]
	public class ReportOverviewBuildersController : MediatorApiController
	{
		[HttpPost]
		public Task<Guid> CreateBuilder(CreateOverviewBuilderRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpGet("{id:guid}")]
		public Task<ReportChartData> GetBuilderResult(GetOverviewBuilderResultRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpHead("{id:guid}")]
		public Task Renew(RenewOverviewBuilderRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpDelete("{id:guid}")]
		public Task Delete(DeleteOverviewBuilderRequest request)
		{
			return Mediator.Send(request);
		}
	}
}
