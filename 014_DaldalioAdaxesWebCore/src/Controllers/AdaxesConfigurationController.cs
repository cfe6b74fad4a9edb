using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365.Api;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Microsoft365.Dto;
using Daldalio.Adaxes.Web.Core.Common.Api;

namespace Daldalio.Adaxes.Web.Core.Controllers
{
	/// <summary>
	/// Controller for working with Adaxes configuration
	/// </summary>
	[Authorize]
	[ApiController]
	[Route("api/adaxesConfiguration")]
	public class AdaxesConfigurationController : MediatorApiController
	{
		/// <summary>
		/// Gets the information about configured M365 tenants.
		/// </summary>
		/// <returns>Information about configured tenants.</returns>
		[HttpGet("m365/info")]
		public Task<M365TenantsInfoDto> HasM365Tenants()
		{
			// The empty request carries no parameters; the result type alone selects the handler
			// that reports tenant information.
			GetEmptyRequest<M365TenantsInfoDto> request = new();
			return Mediator.Send(request);
		}

		/// <summary>
		/// Gets the all M365 licenses.
		/// </summary>
		/// <returns>Information about configured M365 licenses.</returns>
		[HttpGet("m365/licensesInfo")]
		public Task<M365LicensesInfoDto> GetAllM365Licenses()
		{
			// Returns all M365 licence information known to the configuration.
			GetAllM365LicensesRequest request = new();
			return Mediator.Send(request);
		}
	}
}
