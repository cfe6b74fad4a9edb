/*
 * Imports and exports translation resources for authenticated callers by forwarding null-checked
 * requests to the mediator. Import binds from the query and returns resource items. Export binds
 * from the body and returns a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Web.Configurator.Configuration.Api;
using Daldalio.Adaxes.Web.Core.Controllers;

namespace Daldalio.Adaxes.Web.Configurator.Controllers
{
    [Authorize]
    [Route("api/configurations/translations")]
    [ApiController]
    public class TranslationsController : MediatorApiController
    {
        [HttpGet("Import")]
        public Task<List<ResourceItemDto>> Import([FromQuery] ImportTranslationsRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            return Mediator.Send(request);
        }


        /// <summary>
        /// Export reads its request from the body rather than the query, and the handler's string
        /// result is returned directly.
        /// </summary>
        [HttpPost("Export")]
        public Task<string> Export([FromBody] ExportTranslationsRequest request)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            return Mediator.Send(request);
        }
    }
}
