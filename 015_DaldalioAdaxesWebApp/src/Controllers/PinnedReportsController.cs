/*
 * Lists, checks, pins and unpins reports by forwarding typed requests to MediatR under the
 * WebInterface configuration-type restriction. Apart from null checks on the two POST bodies, the
 * controller adds nothing to what the handlers do.
 */
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Reports.Api.Pinned;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[ApiController]
	[ConfigurationTypeRestrictFilter(Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)]
	[Route("api/pinnedReports")]
	public class PinnedReportsController : MediatorApiController
	{
		[HttpGet]
		public Task<PinnedReportDto[]> GetPinnedReports()
		{
			return Mediator.Send(new GetEmptyRequest<PinnedReportDto[]>());
		}

		[HttpGet("isPinned")]
		public Task<bool> IsReportPinned([FromQuery] IsReportPinnedRequest request)
		{
			return Mediator.Send(request);
		}

		[HttpPost("pin")]
		public Task Pin(PinReportRequest? request)
		{
			// A missing body fails here through ExceptionHelper before any handler runs.
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return Mediator.Send(request);
		}

		[HttpPost("unpin")]
		public Task<PinnedReportDto> Unpin(UnpinReportRequest? request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return Mediator.Send(request);
		}
	}
}
