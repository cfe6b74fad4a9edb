/*
 * Authorized API for report generation jobs, limited to the web interface configuration type. Each
 * action passes its bound request to the mediator unchanged and returns that result. POST creates
 * a job and returns its Guid, and the GET, HEAD, PATCH and DELETE actions use that Guid in the
 * route to fetch results, renew, stop or delete the job.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Reports.Api.GenerateReportJobs;
using Daldalio.Adaxes.Web.Core.Reports.Dto;

namespace Daldalio.Adaxes.Web.App.Reports.Controllers
{
	[Authorize]
	[ApiController]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
	[Route("api/generateReportJobs")]
	public class GenerateReportJobsController : MediatorApiController
	{
		[HttpPost]
		public Task<Guid> Create(CreateGenerateReportJobRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpGet("{id:guid}")]
		public Task<GenerateReportResultDto> GetResult(GetGenerateReportJobResultRequest request)
		{
			return Mediator.Send(request);
		}

		/// <summary>
		/// Renewal uses HEAD, so the response carries no body.
		/// </summary>
		[HttpHead("{id:guid}")]
		public Task Renew(RenewGenerateReportJobRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPatch("{id:guid}")]
		public Task Stop(StopGenerateReportJobRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpDelete("{id:guid}")]
		public Task Delete(DeleteGenerateReportJobRequest request)
		{
			return Mediator.Send(request);
		}
	}
}
