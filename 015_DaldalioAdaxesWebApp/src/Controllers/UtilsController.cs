/*
 * Provides one authenticated POST endpoint, api/utils/transliterate, that converts a string from
 * the request body to ASCII with AsciiTransliterator.
 */
using Daldalio.Adaxes.Ldap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Directory.Api;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.UserAdvancedParameters;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[ApiController]
	[Route("api/utils")]
	public class UtilsController : ControllerBase
	{
		[HttpPost]
		[Route("transliterate")]
		public string Transliterate([FromBody]TransliterateRequest request)
		{
			// A missing body binds to null and is rejected here; only Value is passed on, so its
			// null handling is left to the transliterator.
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return AsciiTransliterator.Transliterate(request.Value);
		}
	}
}
