/*
 * Authorized report API that, unlike the other report controllers, has no configuration type
 * restriction. Most actions forward bound requests to the mediator.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Reports.Api.Reports;

namespace Daldalio.Adaxes.Web.App.Reports.Controllers
{
	[Authorize]
	[ApiController]
	[Route("api/reports")]
	public class ReportsController : MediatorApiController
	{
		[HttpPost("getCharts")]
		public Task<ReportChartInfo[]> GetReportCharts(GetReportChartsRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// The id comes from the route and resolveValueRefs from the query string. The request is
		/// built here, with its third constructor argument fixed to true.
		/// </summary>
		[HttpGet("{id:guid}/configuration")]
		public Task<ReportConfigurationDto> GetReportConfiguration(Guid id, bool resolveValueRefs)
		{
			var request = new GetReportConfigRequest(id, resolveValueRefs, true);
			return Mediator.Send(request);
		}

		[HttpPost("{id:guid}/resolveValueRefsInArgs")]
		public Task<ReportArgumentsDto> ResolveValueReferences(ResolveReportValRefsRequest request)
		{
			return Mediator.Send(request);
		}
	}
}
