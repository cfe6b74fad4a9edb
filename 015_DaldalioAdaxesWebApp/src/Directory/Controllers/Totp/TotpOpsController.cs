/*
 * Lists the authentication apps in use, as reported by the current request's service connection;
 * the controller is available only for the web interface configuration type.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Totp
{
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.WebInterface)]
	[Route("api/totp")]
	[ApiController]
	public class TotpOpsController : ControllerBase
	{
		private readonly AppHttpRequestState requestState;

		public TotpOpsController(AppHttpRequestState requestState) : base()
		{
			this.requestState = requestState;
		}

		[HttpGet("usedApps")]
		public Task<AuthApplication[]> GetEnrollments()
		{
			IAdaxesService service = requestState.AdaxesService;

			AuthApplication[] appPresets = service.GetUsedAuthApps();
			// Array.Sort orders the returned array in place using the elements' default
			// comparison; the result is wrapped in a completed task, since nothing is awaited.
			Array.Sort(appPresets);

			return Task.FromResult(appPresets);
		}
	}

}
