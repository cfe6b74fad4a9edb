/*
 * Reports through a GET endpoint whether multifactor authentication is in use, by asking the
 * nearest available service which authenticator apps it uses.
 */
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Configurator.Controllers;

[Route("api/multifactorAuthentication")]
[ApiController]
public class MultifactorAuthenticationController : ControllerBase
{
	private readonly IAdaxesServiceProvider adaxesServiceProvider;

	public MultifactorAuthenticationController(IAdaxesServiceProvider adaxesServiceProvider)
	{
		this.adaxesServiceProvider = adaxesServiceProvider;
	}

	[HttpGet("isMultifactorEnabled")]
	public bool IsMultifactorEnabled()
	{
		IAdaxesService adaxesService = adaxesServiceProvider.GetNearestAvailableService();
		// Any non-empty list counts as enabled, and an empty one yields false.
		return adaxesService.GetUsedAuthApps().Length != 0;
	}
}
