using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Localization.Api;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	/// <summary>
	/// Controller for localization.
	/// </summary>
	[Route("api/i18n")]
	[ApiController]
	public class I18nController : MediatorApiController
	{
		/// <summary>
		/// Gets localization information for end-user portal interface.
		/// </summary>
		/// <returns>Information about available languages.</returns>
		[HttpGet("languages")]
		public Task<LanguageInfo[]> GetLanguages() =>
			Mediator.Send(new GetLanguagesRequest());
	}
}
