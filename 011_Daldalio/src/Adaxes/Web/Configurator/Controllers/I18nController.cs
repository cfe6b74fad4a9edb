/*
 * Lists the available languages by sending a parameterless request through the mediator. The
 * controller carries no [Authorize] attribute of its own.
 */
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Localization.Api;


namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [ApiController]
    [Route("api/i18n")]
    public class I18nController : MediatorApiController
    {
        [HttpGet("languages")]
        public Task<LanguageInfo[]> GetLanguages()
        {
            return Mediator.Send(new GetLanguagesRequest());
        }
        
    }
}
