using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Api;
using Daldalio.Adaxes.Web.Core.Utils.HealthCheck.Dto;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	/// <summary>
	/// Controller for WebServer health check.
	/// </summary>
	[ApiController]
	[Route("api/healthCheck")]
	public class HealthCheckController : MediatorApiController
	{
		/// <summary>
		/// Gets "Ok" string.
		/// </summary>
		/// <returns>"Ok" string.</returns>
		[HttpGet("webServer")]
		[SkipInitAdaxesService]
		[SkipInitActiveConfiguration]
		public string CheckWebServer() =>
			"Ok";

		/// <summary>
		/// Gets results of the Adaxes service health check.
		/// </summary>
		/// <returns>An asynchronous result of the check.</returns>
		[HttpGet("adaxesService")]
		[SkipInitAdaxesService]
		[SkipInitActiveConfiguration]
		public Task<AdaxesServiceHealthInfoDto> CheckAdaxesService() =>
			Mediator.Send(new GetAdaxesServiceHealthInfoRequest());

		/// <summary>
		/// Gets the Adaxes service licensing information.
		/// </summary>
		/// <returns>An asynchronous result of the check.</returns>
		[HttpGet("licensing")]
		[SkipInitActiveConfiguration]
		public Task<AdaxesServiceLicensingInfoDto> CheckLicensing() =>
			Mediator.Send(new GetAdaxesServiceLicensingInfoRequest());
	}
}
