/*
 * Returns the effective property patterns as a list of EffectivePropertyPatternItemDto through a
 * single authenticated POST, which null-checks the request and then hands it to MediatR.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Api.PropertyPatterns;
using Daldalio.Adaxes.Web.App.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Controllers;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[ApiController]
	[Route("api/propertyPatterns")]
	public class PropertyPatternsController : MediatorApiController
	{
		[HttpPost("getEffectiveFor")]
		public Task<IList<EffectivePropertyPatternItemDto>> GetForObject(GetEffectivePropertyPatternsRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));
			return Mediator.Send(request);
		}
	}
}
